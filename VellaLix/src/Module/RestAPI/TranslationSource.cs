/*
 * Declares no members, so onAccessServerTranslationSource receives an instance with no values.
 */
namespace VellaLix.Module.RestAPI
{
    public class TranslationSource
    {
    }
}
