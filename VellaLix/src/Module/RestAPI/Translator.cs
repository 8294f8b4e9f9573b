/*
 * Declares no members, so onAccessServerTranslator receives an instance with no values.
 */
namespace VellaLix.Module.RestAPI
{
    public class Translator
    {
    }
}
