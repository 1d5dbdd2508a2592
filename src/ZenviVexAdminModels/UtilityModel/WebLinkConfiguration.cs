namespace ZenviVexAdminModels.UtilityModel
{
    public class WebLinkConfiguration
    {
        /// <summary>
        /// The site's base address, ending in a slash; links such as the password reset link are
        /// built on it.
        /// </summary>
        public string WebsiteLink { get; set; }
    }
}
