/*
 * Holds a subject text and a colour for one dashboard row. Both are set through the two-argument
 * constructor or, after the empty constructor, through the properties; Subject starts as an empty
 * string.
 */
using Xamarin.Forms;
using System;

namespace IxroMex.ELRANIX
{
    public class ViewModelDashboard
    {
        string Sub = "";
        Color SubColorInline;
        public String Subject
        {
            get { return Sub; }
            set { Sub = value; }
        }

        public Color ColorInline
        {
            get { return SubColorInline; }
            set { SubColorInline = value; }
        }

        public ViewModelDashboard(String subject, Color color)
        {
            Subject = subject;
            ColorInline = color;
        }

        public ViewModelDashboard() { }
    }
}
