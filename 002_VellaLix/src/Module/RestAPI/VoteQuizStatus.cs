namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Where the meeting's sign-in, quiz or course evaluation stands; the answer pop-up shows from it.
    /// none (-1) closes the pop-up.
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
        rateCommitted
    }
}
