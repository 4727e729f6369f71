namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Page ids given to HeaderStack: the home page, the profile update page and the inner pages.
    /// </summary>
    public enum MenuEnum
    {
        PageHome = 1,
        PageEditProfile = 2,
        PageInner = 3
    }
}
