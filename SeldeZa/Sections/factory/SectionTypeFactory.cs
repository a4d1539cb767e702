/*
 * Picks the per-country section helper for a region string that matches the values
 * SolidWorksHelper.GetRegion produces. The private constructor leaves the static method as the
 * only entry point.
 */
namespace SeldeZa.Sections.factory
{
    using SeldeZa.Sections;
    using SeldeZa.Sections.Country;

    public class SectionTypeFactory
    {
        private SectionTypeFactory()
        {
        }
        /// <summary>
        /// Builds a new helper on every call. Any region other than the four listed, including "",
        /// null and "ISO", gets a CustomSectionHelper, so this switch never returns null.
        /// </summary>
        public static SectionHelper GetSectionHelper(string region, string weldmentProfilePath)
        {
            switch (region)
            {
                case "Australia":
                    return new AustralianSectionHelper(weldmentProfilePath);
                case "UK":
                    return new BritishSectionHelper(weldmentProfilePath);
                case "USA":
                    return new AmericanSectionHelper(weldmentProfilePath);
                case "Canada":
                    return new CanadianSectionHelper(weldmentProfilePath);

                default: return new CustomSectionHelper(weldmentProfilePath);
            }
        }

    }
}
