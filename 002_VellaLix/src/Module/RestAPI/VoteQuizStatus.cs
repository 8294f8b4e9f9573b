namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Where the meeting's sign-in, quiz or course evaluation stands; AppUIState.ShowSignAnswerPop picks its notice by it.
    /// </summary>
    public enum VoteQuizStatus
    {
        none,
        sign,
        signed,
        startQuiz,
        commitQuiz,
        noAnswer,
        quizPublish,
        rateStart,
        rateEnd,
        rateCommitted
    }
}
