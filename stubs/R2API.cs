// Stand-in for the R2API modding library, which no registry serves: language tokens and the
// artifact catalog addition that the plug-in calls.
using RoR2;

namespace R2API
{
    public static class LanguageAPI
    {
        public static void Add(string key, string value)
        {
            Language.SetString(key, value);
        }
    }
}

namespace R2API.ContentManagement
{
    public static class ContentAddition
    {
        public static bool AddArtifactDef(ArtifactDef artifactDef)
        {
            return ArtifactCatalog.Add(artifactDef);
        }
    }
}
