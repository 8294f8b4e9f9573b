/*
 * Static helpers that fetch typed values from the application's resource dictionaries by key.
 * GetString and GetBitmapImage cast directly, so a value of another type throws. GetBrushColor
 * instead returns null for non-brush values. A missing key throws in all three, because
 * FindResource does.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;

namespace NemoClient.View.Utils
{
    public class Res
    {
        private Res()
        {

        }

        public static String GetString(String key)
        {
            return (String)Application.Current.FindResource(key);
        }

        public static BitmapImage GetBitmapImage(String key)
        {
            return (BitmapImage)Application.Current.FindResource(key);
        }

        public static Brush GetBrushColor(String key)
        {
            Object resource = Application.Current.FindResource(key);
            if (resource is Brush)
            {
                return (Brush)resource;
            }
            else{
                return null;
            }
            
            
        }
    }
}
