namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Where the meeting's sign-in, quiz or course evaluation stands for this user; the client shows the
    /// sign/answer pop from it (AppUIState.ShowSignAnswerPop). One name a value.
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
