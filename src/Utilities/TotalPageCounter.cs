namespace ZenmeTix.Utilities
{
    public static class TotalPageCounter
    {
        /// <summary>
        /// Počet stránek pro daný počet položek
        /// </summary>
        public static int getTotalPages(int itemCount, int itemsPerPage)
        {
            return (itemCount + itemsPerPage - 1) / itemsPerPage;
        }
    }
}
