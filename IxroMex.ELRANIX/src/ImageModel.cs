/*
 * Wraps a remote image address as a Xamarin.Forms image source for binding.
 */
using System;
using Xamarin.Forms;

namespace IxroMex.ELRANIX
{
    internal class ImageModel
    {
        public ImageSource Image { get; set; }

        public ImageModel(Uri url)
        {
            Image = ImageSource.FromUri(url);
        }
    }
}
