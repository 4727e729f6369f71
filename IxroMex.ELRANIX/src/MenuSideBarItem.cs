/*
 * Describes a side menu entry as an icon string, a name and a page Type.
 */
using System;
namespace IxroMex.ELRANIX
{
    public class MenuSideBarItem
    {
        public string Icon { get; set; }

        public string Name { get; set; }

        public Type MenuPage { get; set; }
    }
}
