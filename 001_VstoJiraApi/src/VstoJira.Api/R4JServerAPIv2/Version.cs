/*
 * Maps the reply from the R4J version endpoint; GetVersion reads the version string from it.
 */
namespace VstoJira.Api.R4JServerAPIv2
{
    public class Version
    {
        public string version { get; set; }
    }
}
