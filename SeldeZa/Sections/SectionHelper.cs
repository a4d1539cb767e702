/*
 * Base for helpers that read a weldment profile. It holds the profile path given at construction
 * and leaves shape mapping, type and profile lookup to subclasses. Until overridden, the dimension
 * and section lookups return null.
 */
using cs_section_mapper;
using Newtonsoft.Json.Linq;

namespace SeldeZa.Sections
{
        public abstract class SectionHelper
        {
            public string WeldmentProfilePath { get; }

            public SectionHelper(string weldmentProfilePath)
            {
                WeldmentProfilePath = weldmentProfilePath;
            }

        /// <summary>
        /// Leaves WeldmentProfilePath null.
        /// </summary>
        public SectionHelper()
        {
        }

        public virtual DimensionInfo GetSectionWiseDims(string sectionName, string materialName, string familyName)
            {
                return null;
            }

            public abstract string MapShape(string type, string name);


            /// <summary>
            /// Closed shape section will have a seperate path for ex: pipe
            /// </summary>

            public virtual JToken GetSections((string, string, string) path, JObject Json)
            {
                return null;
            }

            public abstract string GetType();// for practical purpose:SOLIDWORKS Path 
            public abstract string GetProfile(string name, string weldmentProfilePath);
       
    }
}
