// Stand-in for I2 Localization's ScriptLocalization: no language sources are shipped, so a term's translation is its key text.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return Term;
        }
    }
}
