namespace TransCommand.Security
{
    /// <summary>
    /// Markers in the login reply. A reply that holds LoginResulte, or nothing but GrantLogin, is
    /// a refused login.
    /// </summary>
    public static class mPackageType
    {
        public const string LoginResulte = "LoginResulte";
        public const string GrantLogin = "GrantLogin";
    }
}
