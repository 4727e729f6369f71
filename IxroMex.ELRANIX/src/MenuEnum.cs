namespace IxroMex.ELRANIX
{
    /// <summary>
    /// Page ids given to HeaderStack. MainPage passes 1 and the inner pages pass 3 as plain
    /// numbers; only the profile update page passes a name.
    /// </summary>
    public enum MenuEnum
    {
        PageHome = 1,
        PageEditProfile = 2,
        PageInner = 3
    }
}
