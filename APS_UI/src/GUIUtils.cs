using APS_UI.Properties;
using log4net;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace APS_UI
{
    class GUIUtils
    {
        private static ILog _logger = LogManager.GetLogger(typeof(GUIUtils));

        private static Font _textFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);
        private static Font _7SegFont = null;
        private static PrivateFontCollection privateFontCollection;

        [DllImport("gdi32.dll")]
        private static extern IntPtr AddFontMemResourceEx(byte[] pbFont, int cbFont, IntPtr pdv, out uint pcFonts);
        
        public static void setLCDFont(Label label)
        {
            label.TextChanged+=new EventHandler(label_TextChanged);
         }

        /// <summary>
        /// The font is picked again every time the text changes; "N/A" gets the plain font and any
        /// other text the 7-segment font.
        /// </summary>
        private static void label_TextChanged(object sender, EventArgs e)
        {
            try
            {
                Label currentLabel = (Label)sender;

                //Load Font once
                if (_7SegFont == null)
                {
                    _7SegFont = CreateLCDFont();
                }

                // If signal N/A do not apply 7 segment font
                if(String.Compare(currentLabel.Text,"N/A", true) == 0)
                {
                    // No move when the 7-segment font fell back to the plain font, as the text
                    // branch then never moves the label back.
                    if (currentLabel.Font.Name == _7SegFont.Name && _7SegFont.Name != _textFont.Name)
                    {
                        // Moving the label by 2 pixels when the font changes offsets the two
                        // fonts' different baselines; the up and down moves must stay paired.
                        currentLabel.Location = new Point(currentLabel.Location.X, currentLabel.Location.Y - 2);
                    }
                    currentLabel.Font = _textFont;
                }
                else
                {
                    if (currentLabel.Font.Name != _7SegFont.Name)
                    {
                        currentLabel.Location = new Point(currentLabel.Location.X, currentLabel.Location.Y + 2);
                    }
                    currentLabel.Font = _7SegFont;
                }
            }
            catch (Exception error)
            {
                _logger.Error("Error changing label on GUI utils\n", error);
            }
        }

        private static Font CreateLCDFont()
        {
            try
            {
                // The font data is registered with GDI and with a private collection; the
                // collection reads the buffer for as long as the font is used, so it is never freed.
                privateFontCollection = new PrivateFontCollection();
                Byte[] fontMem = Resources.LCDM2B__;
                IntPtr buffer = Marshal.AllocCoTaskMem(fontMem.Length); 
                uint dummy;
                AddFontMemResourceEx(fontMem, fontMem.Length, System.IntPtr.Zero, out dummy);
                Marshal.Copy(fontMem, 0, buffer, fontMem.Length);
                privateFontCollection.AddMemoryFont(buffer, fontMem.Length);
                
                return new Font(privateFontCollection.Families[0], 8.5F, System.Drawing.FontStyle.Bold);
            }
            catch(Exception e)
            {
                _logger.Error("Error creating LCD Font",e);
                // If loading fails, the plain font is returned and cached, and the label is not
                // shifted.
                return _textFont;
            }
        }
    }
}
