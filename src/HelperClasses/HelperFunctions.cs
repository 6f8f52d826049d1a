/*
 * Shared static helpers for a desktop client that mix GDI+ and WPF: they convert images between
 * byte arrays, System.Drawing images and WPF bitmaps, build file paths under the application's
 * startup folder, run slide, fade and resize animations, and load, save and log to files. Every
 * animation helper first checks Registry.Settings.WindowAnimations. When the flag is off, it
 * either applies the end state at once or does nothing. Registry.Settings must therefore be set,
 * normally by LoadSettings, before any animation helper runs. LoadSettings and SaveSettings share
 * the Registry.SettingsFile path and the Registry.Settings object.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Timers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;

namespace TellaRix.HelperClasses
{
    public static class HelperFunctions
    {
        /// <summary>
        /// Win32 import that returns the handle of the window currently in the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        #region Images
        public static Image ByteArrayToImage(byte[] byteArrayIn)
        {
            // A null array does not fail. It returns a placeholder image loaded from the Images
            // folder beside the executable.
            if (byteArrayIn != null)
            {
                // The stream is left open because a GDI+ image made by Image.FromStream needs its
                // source stream for as long as the image lives.
                MemoryStream ms = new MemoryStream(byteArrayIn);
                return Image.FromStream(ms);
            }
            else
            {
                return Image.FromFile(System.Windows.Forms.Application.StartupPath + "\\Images\\blank2.png");
            }
        }
        #endregion



        public static string GetSoundURL(string filename)
        {
            return System.Windows.Forms.Application.StartupPath + "\\Sounds\\" + filename;
        }

        public static byte[] ImageToByteArray(Image imageIn, ImageFormat format)
        {
            MemoryStream ms = new MemoryStream();
            imageIn.Save(ms, format);
            // ToArray copies the whole written buffer whatever the stream position, so no rewind
            // is needed here.
            return ms.ToArray();
        }

        public static BitmapImage GetBitmapFromImage(Image imageIn)
        {
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
           MemoryStream ms = new MemoryStream();
            // Saving in the image's own RawFormat keeps the original encoding rather than
            // converting it.
            imageIn.Save(ms,imageIn.RawFormat);
            // Save leaves the position at the end, so rewind so the decoder reads from the first
            // byte when EndInit runs.
            ms.Seek(0, SeekOrigin.Begin);
            bmp.StreamSource = ms;
            bmp.EndInit();
            return bmp;
        }

        #region Window animation
        public static void SlideIn(UIElement element, double xOffset, double yOffset, TimeSpan duration)
        {
            // When animations are off the element stays where layout puts it, with no offset
            // applied.
            if (!Registry.Settings.WindowAnimations)
                return;

            Transform originalTransform = element.RenderTransform;
            // The translate starts at the given offset, and the animation has only a To value of
            // 0. With xOffset 200 and yOffset 0, the element appears 200 pixels to the right and
            // slides back into place.
            var slideTransform = new TranslateTransform(xOffset, yOffset);
            TransformGroup transGroup = new TransformGroup();
            if (originalTransform != null)
                transGroup.Children.Add(originalTransform);
            transGroup.Children.Add(slideTransform);
            // One animation drives both X and Y to 0, so both axes finish together.
            var slideAnimation = new DoubleAnimation(0.0, duration);
            // The element's render transform becomes this translate alone.
            element.RenderTransform = slideTransform;
            slideTransform.BeginAnimation(TranslateTransform.XProperty, slideAnimation);
            slideTransform.BeginAnimation(TranslateTransform.YProperty, slideAnimation);
        }
        public static void SlideOut(UIElement element, double xOffset, double yOffset, TimeSpan duration)
        {
            if (!Registry.Settings.WindowAnimations)
                return;
            Transform originalTransform = element.RenderTransform;
            // This is the reverse of SlideIn: it starts at the element's normal place and animates
            // each axis to its own offset, leaving the element displaced afterwards.
            var slideTransform = new TranslateTransform(0, 0);
            TransformGroup transGroup = new TransformGroup();
            if (originalTransform != null)
                transGroup.Children.Add(originalTransform);
            transGroup.Children.Add(slideTransform);
            var slideAnimationX = new DoubleAnimation(xOffset, duration);
            var slideAnimationY = new DoubleAnimation(yOffset, duration);
            element.RenderTransform = slideTransform;
            slideTransform.BeginAnimation(TranslateTransform.XProperty, slideAnimationX);
            slideTransform.BeginAnimation(TranslateTransform.YProperty, slideAnimationY);
        }
        public static void SlideOutHorizontalAndRemove(UIElement element, UIElementCollection container, double xOffset, TimeSpan duration)
        {
            if (!Registry.Settings.WindowAnimations)
            {
                // With animations off, the element is removed at once, so callers see the same end
                // state either way.
                container.Remove(element);
                return;
            }
            Transform originalTransform = element.RenderTransform;
            var slideTransform = new TranslateTransform(0, 0);
            TransformGroup transGroup = new TransformGroup();
            if (originalTransform != null)
                transGroup.Children.Add(originalTransform);
            transGroup.Children.Add(slideTransform);
            var slideAnimationX = new DoubleAnimation(xOffset, duration);
 
            // Removal waits for the animation to complete so the element stays visible while it
            // slides.
            slideAnimationX.Completed += (s, a) => container.Remove(element);
            element.RenderTransform = slideTransform;
            slideTransform.BeginAnimation(TranslateTransform.XProperty, slideAnimationX);
        }
        #endregion

        public static string GetMacAddress()
        {
            // Adapters are checked in the order the system lists them, and the first one reporting
            // Up wins. PhysicalAddress.ToString gives the hex digits with no separators.
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                if (adapter.OperationalStatus == OperationalStatus.Up)
                    return adapter.GetPhysicalAddress().ToString();
            // No active adapter gives an empty string, not null.
            return "";
        }

        public static void FadeIn(UIElement element, TimeSpan duration)
        {
            // Visibility is set before the flag check so the element shows even when animations
            // are off.
            element.Visibility = Visibility.Visible;
            if (!Registry.Settings.WindowAnimations)
                return;

            // The fade starts from the current opacity, so an element that is already half faded
            // completes from 0.5 rather than jumping.
            var dblAnimation = new DoubleAnimation(element.Opacity, 1, duration);
            element.BeginAnimation(UIElement.OpacityProperty, dblAnimation);
        }
        public static void FadeOut(UIElement element, TimeSpan duration)
        {
            if (!Registry.Settings.WindowAnimations)
            {
                element.Visibility = Visibility.Hidden;
                return;
            }
            var dblAnimation = new DoubleAnimation(1, 0, duration);
            // The element is hidden only after the fade finishes. Until then it can still be seen
            // and take part in layout.
            dblAnimation.Completed += (s, a) => element.Visibility = Visibility.Hidden;
            element.BeginAnimation(UIElement.OpacityProperty, dblAnimation);
        }

        /// <summary>
        /// This is a partial fade to fadeValue, for example 0.3 to dim. It never hides the element,
        /// and with animations off it leaves the opacity untouched.
        /// </summary>
        public static void FadeOut(UIElement element, double fadeValue, TimeSpan duration)
        {
            if (!Registry.Settings.WindowAnimations)
                return;
            var dblAnimation = new DoubleAnimation(element.Opacity, fadeValue, duration);
            element.BeginAnimation(UIElement.OpacityProperty, dblAnimation);
        }

        public static void FadeOutIn(UIElement element, TimeSpan duration)
        {
            if (!Registry.Settings.WindowAnimations)
                return;
            var opacityOut = new DoubleAnimation(1, 0, duration);
            var opacityIn = new DoubleAnimation(0, 1, duration);
            // The fade-in starts from the fade-out's Completed event, so the whole effect takes
            // twice the duration and ends at opacity 1.
            opacityOut.Completed += (s, a) => element.BeginAnimation(UIElement.OpacityProperty, opacityIn);
            element.BeginAnimation(UIElement.OpacityProperty, opacityOut);
        }
        public static void SizeTo(UIElement element, double width, double height, TimeSpan duration)
        {
            if (!Registry.Settings.WindowAnimations)
            {
                // With animations off, the values are set directly, which gives the same final
                // size with no transition.
                element.SetValue(FrameworkElement.WidthProperty, width);
                element.SetValue(FrameworkElement.HeightProperty, height);
                return;
            }
            var dblAnimationWidth = new DoubleAnimation(width, duration);
            var dblAnimationHeight = new DoubleAnimation(height, duration);
            // An active animation holds Width and Height at its end value and takes precedence
            // over later local sets until it is removed.
            element.BeginAnimation(FrameworkElement.WidthProperty, dblAnimationWidth);
            element.BeginAnimation(FrameworkElement.HeightProperty, dblAnimationHeight);
        }

        public static void LoadSettings()
        {
            try
            {
                
                if (File.Exists(Registry.SettingsFile))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GARSARASettings));
                    // This tracks whether deserialization succeeded. The inner catch turns a
                    // corrupt or mismatched file into a fall-back to defaults.
                    bool loaded = false;
                    using (FileStream fs = new FileStream(Registry.SettingsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        try
                        {
                            Registry.Settings = (GARSARASettings)serializer.Deserialize(fs);
                            loaded = true;
                        }
                        catch { }
                    }
                    // Done after the read stream is closed, so SaveSettings can recreate the file.
                    // An unreadable file is overwritten with the defaults.
                    if (!loaded)
                    {
                        Registry.Settings = new GARSARASettings();
                        HelperFunctions.SaveSettings();
                    }
                }
                else
                {
                    Registry.Settings = new GARSARASettings();
                    // A missing file is created at once with the default settings.
                    HelperFunctions.SaveSettings();
                }
            }
            catch
            {
                // The file is there but cannot be opened: run on the defaults, leaving the file as it is.
                Registry.Settings = new GARSARASettings();
            }
        }

        public static void SaveSettings()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GARSARASettings));
                // FileMode.Create truncates any existing file. If serialization fails partway, the
                // file can be left empty or partial, and every error is swallowed.
                using (FileStream fs = new FileStream(Registry.SettingsFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    try{
                    serializer.Serialize(fs, Registry.Settings);
                    }catch{
                        
                    }
                }
            }
            catch (Exception) { }
            
        }

        internal static void LogException(Exception ex)
        {
            try
            {
                // Opening for Append creates the log in the working directory if it does not
                // exist.
                FileStream fs = new FileStream(Registry.WorkingDir + @"\wgmerrlog.log", FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine(DateTime.Now.ToString() + ": " + ex.ToString());
                sw.WriteLine("======================================\n");
                sw.Close();
                fs.Close();

                // The size is checked after writing. A log past the limit is deleted whole, and
                // the next entry starts a new file.
                FileInfo fi = new FileInfo(Registry.WorkingDir + @"\wgmerrlog.log");
                //if bigger than 30MB, delete log
                if (fi.Length > 31457280L)
                {
                    fi.Delete();
                }
            }
            catch { }
            
        }

        internal static void PlayMessageSound()
        {
            // SoundPlayer.Play plays on another thread, so this call returns without waiting for
            // the sound to end.
            System.Media.SoundPlayer player = new System.Media.SoundPlayer(HelperFunctions.GetSoundURL("Ding.wav"));
            player.Play();
        }

    }
}
