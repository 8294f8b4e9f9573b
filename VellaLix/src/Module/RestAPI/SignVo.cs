/*
 * Says which questionnaire a device answers, with an integer answerType.
 */
namespace VellaLix.Module.RestAPI
{
    public class SignVo
    {
        public string questionnaireId { get; set; }
        public string deviceId { get; set; }
        public string deviceType { get; set; }
        public int answerType { get; set; }
    }
}
