namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Where the meeting's sign-in, quiz or course evaluation stands; AppUIState.ShowSignAnswerPop picks its notice by it.
    /// none is -1, ShowSignAnswerPop's default: called without a status, it closes the notice.
    /// UNKNOW names no status of its own: ShowSignAnswerPop shows the notice again for the status kept.
    /// </summary>
    public enum VoteQuizStatus
    {
        none = -1,
        sign,
        signed,
        startQuiz,
        commitQuiz,
        noAnswer,
        quizPublish,
        rateStart,
        rateEnd,
        rateCommitted,
        UNKNOW
    }
}
