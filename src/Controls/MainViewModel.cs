/*
 * Holds a list of image strings; setting Images raises no change notification.
 */
using System.Collections.Generic;

namespace TelroNor.Controls
{
    public class MainViewModel
    {
        private List<string> _Images;

        public List<string> Images
        {
            get { return _Images; }
            set { _Images = value; }
        }
    }
}
