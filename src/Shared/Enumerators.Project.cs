namespace Shared
{
    public partial class NucleusEnumerators
    {
        public class Project
        {
            /// <summary>The parts of a project that cProject.GetProjectDetails reads.</summary>
            public enum ProjectProperties { eCONFIG_PROJ_LCS, eCONFIG_PROJ_REV_SERIES }
        }
    }
}
