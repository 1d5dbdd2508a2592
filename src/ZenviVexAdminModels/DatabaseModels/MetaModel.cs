namespace ZenviVexAdminModels.DatabaseModels
{
    /// <summary>
    /// The page meta fields of the entities that the storefront shows.
    /// </summary>
    public class MetaModel : BaseModel
    {
        public string MetaTitle { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTags { get; set; }
    }
}
