namespace ZenviVexAdminModels.WebsiteModel
{
    /// <summary>
    /// An author, publication or subject with the number of its books. Type is 1 for an author, 2
    /// for a publication and 3 for a subject.
    /// </summary>
    public class StockWithCount
    {
        public string Name { get; set; }
        public long Id { get; set; }
        public string Image { get; set; }
        public string ImageAlt { get; set; }
        public int TitleCount { get; set; }
        public int Type { get; set; }
    }
}
