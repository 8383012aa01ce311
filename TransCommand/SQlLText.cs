namespace TransCommand
{
    /// <summary>
    /// SQL over the local config database.
    /// </summary>
    public static class SQlLText
    {
        /// <summary>
        /// Every area: Area_ID, Parent_ID, Area_Name, Area_Type, Special.
        /// </summary>
        public const string GetAllAreas = "select Area_ID,Parent_ID,Area_Name,Area_Type,Special from T_Areas";
    }
}
