/*
 * Plain string properties naming a conference, a questionnaire and a web view address.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConfMgmtAnswerPublish
    {
        public string conferenceNo { get; set; }
        public string questionnaireId { get; set; }
        public string newWebViewUrl { get; set; }
    }
}
