/*
 * A single flag for whether others are forbidden to annotate.
 */
namespace VellaLix.Service.Types
{
    public class DbAnnotateInfo
    {
        public bool ForbidOthersAnnotate { get; set; }
    }
}
