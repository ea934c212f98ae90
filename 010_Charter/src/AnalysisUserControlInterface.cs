namespace Charter
{
    /// <summary>
    /// A page of the Analysis tab: it works on the graph loaded under GraphParent.
    /// </summary>
    public interface AnalysisUserControlInterface
    {
        string GraphParent { get; set; }

        /// <summary>
        /// Fills the page's vector lists from the loaded data sources.
        /// </summary>
        void SetDataSourceList();
    }
}
