/*
 * Pairs a display name with an image string for one menu entry.
 */
namespace IxroMex.ELRANIX
{
    public class CDashboardMenuModel
    {

        public string Name { get; set; }
        public string Image { get; set; }
    }
}
