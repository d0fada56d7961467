using System;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Drawing;

namespace DorlaTra {
    /// <summary>
    /// Renders a TrackedDevice on the screen.
    /// </summary>
    public abstract class DeviceRenderer { // All inheritors are effectively singletons, but distinct products must distinctly inherit this class

        #region Static class methods

        /// <summary>
        /// Draw the device to the PictureBox. The image is scaled client side.  The tablet is a 1920x1200 
        /// pixel display, so the scale factor should be adjustable to work on devices with differnet
        /// size displays. Values of two or three are recommended.  Ideally is should compute the
        /// screen scale factor at run time, but the current application was startign to have serious 
        /// problems when I attempted it.
        /// <example>
        /// The image below was drawn and scaled on a PC. 
        /// <br/> <img src="../../Doxygen-obj/Test-Device.png"/>
        /// </example>
        /// </summary>
        /// <param name="picBox">The picturebox to draw the device rendering in.</param>
        /// <param name="device">The device to render.</param>
        public static void DrawDevice(PictureBox picBox, TrackedDevice device) {
            // Builds a fresh bitmap on every call and assigns it to picBox.Image only when drawing
            // completes, so any exception leaves the box's current image in place. A null device
            // or product type yields a plain white bitmap.
            Bitmap bitmap = null;
            Graphics gfx = null;
            Font textFont = null;
            SolidBrush rateTextBrush = null;
            SolidBrush totalTextBrush = null;
            int renderScale = 1; // When drawing to screen on small devices, this value must be increased to 2 or 3
            // Example: at renderScale 2 the default 130x75 box gets a 260x150 bitmap.
            int width = picBox.Width * renderScale; // 130 when rendering to default picbox
            int height = picBox.Height * renderScale; // 75 when rendering to default picbox

            try {
                // Create a bitmap to draw into
                bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                // Create a graphics to draw onto the bitmap            
                gfx = Graphics.FromImage(bitmap);
                // Draw a white background
                Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                // Every area the product image does not cover shows this white fill.
                gfx.FillRectangle(Brushes.White, bounds);

                if (device != null) {
                    // Get references to graphical digits and the product image
                    ProductType productType = device.ProductType;
                    if (productType != null) {
                        Image productImage = productType.ProductImage;
                        // Rectangle is a value type, so this is a copy, and offsetting it leaves
                        // productType.DisplayArea unchanged.
                        Rectangle displayArea = productType.DisplayArea;

                        // Draw the backing product image
                        int xOffset = Convert.ToInt32(Math.Floor((bitmap.Width - productImage.Width) / 2.0));
                        // Centers the product image. Example: a bitmap 130 wide and an image 100
                        // wide give xOffset 15. Offsets clamp to 0, so a larger image is anchored
                        // top-left and cut off at the right and bottom.
                        int yOffset = Convert.ToInt32(Math.Floor((bitmap.Height - productImage.Height) / 2.0));
                        if (xOffset < 0) xOffset = 0;
                        if (yOffset < 0) yOffset = 0;
                        gfx.DrawImage(productImage, xOffset, yOffset, productImage.Width, productImage.Height);

                        // Adjust the desired display area by the now-known offsets
                        displayArea.Offset(xOffset, yOffset);

                        // Resolve how many positional digits we have room for
                        int maxDisplayDigits = productType.MaxDisplayDigits;

                        // Copy the whole displayed value
                        string renderValue = device.LastDisplayedValue;

                        // Determine position of a decimal point, if any, offset the maximum render space to allow for it
                        int decimalPos = renderValue.IndexOf('.');
                        // LastDisplayedValue must not be null. The point occupies no digit
                        // position, so one more character is allowed, and truncation keeps the
                        // leftmost characters. Example: with 4 digits, "123.456" keeps "123.4",
                        // and "1234.5" would keep "1234." so the trailing point is dropped to give
                        // "1234".
                        if (decimalPos >= 0)
                            maxDisplayDigits++;

                        // Truncate the actual displayed value before setting up the rotating array to iterate over
                        if (renderValue.Length > maxDisplayDigits)
                        {
                            // If we truncated head-on to a decimal point, do not draw it (it is unnecessary and tough to draw with a font)
                            if (decimalPos == maxDisplayDigits - 1)
                                renderValue = renderValue.Substring(0, maxDisplayDigits - 1);
                            else
                                renderValue = renderValue.Substring(0, maxDisplayDigits);
                        }

                        // Populate the array of UI positions, from least significant digit to most
                        int[] imageValues = new int[renderValue.Length];
                        // Reverses the string so index 0 holds its last character. Example:
                        // "-12.5" becomes [5, -1, 2, 1, -2]. Any character other than a digit, '.'
                        // or '-' makes int.Parse throw.
                        for (int i = 0; i < imageValues.Length; i++)
                        {
                            // Find out which position we are actually corresponding to - least significant digit first
                            int renderIdx = imageValues.Length - i - 1;
                            char valueDigit = renderValue[renderIdx];
                            // Do not store the decimal point directly in an image position, as it is tough to work with.
                            // Keep track of it with a special value instead.
                            if (valueDigit == '.')
                                imageValues[i] = -1;
                            else if (valueDigit == '-')
                                imageValues[i] = -2;
                            else
                                imageValues[i] = int.Parse(valueDigit.ToString(), new System.Globalization.CultureInfo("en-US"));
                        }

                        // Lay down each graphical digit from the lowest significance digit to the highest, skipping over decimal point recordings
                        int currentXEdge = 0; // right hand margin
                        // Write out one digit and its appropriate decimal point (if any) without crossing region boundaries in the device
                        bool isDotSet = false;

                        // Digits are placed right to left from displayArea.Right, each starting
                        // where the previous one ended. Because the order is reversed, a point is
                        // met just before the digit to its left and is drawn at that digit's right
                        // edge.
                        for (int i = 0; i < imageValues.Length; i++)
                        {
                            // Save the decimal point for next time around
                            if (imageValues[i] == -1)
                            {
                                isDotSet = true;
                                continue;
                            }

                            // Skip the negative sign, as it's impractical to work with a font and support variable sizes
                            if (imageValues[i] == -2)
                            {
                                // A minus sign takes no position, so the digits stay right-aligned
                                // as if it were absent.
                                continue;
                            }

                            // Write the digit out
                            Image digitImg = device.GetDigitImage(imageValues[i]);
                            
                            double digitScale = productType.DigitScale;
                            // Sizes round up. Example: a 15 px wide image at scale 1.5 draws 23 px
                            // wide.
                            int digitWidth = Convert.ToInt32(Math.Ceiling(digitImg.Width * digitScale), new System.Globalization.CultureInfo("en-US"));
                            int digitHeight = Convert.ToInt32(Math.Ceiling(digitImg.Height * digitScale), new System.Globalization.CultureInfo("en-US"));
                            int digitVOffset = Convert.ToInt32(Math.Floor((displayArea.Height - digitHeight) / 2.0), new System.Globalization.CultureInfo("en-US"));
                            // A digit taller than the display area starts at its top edge rather
                            // than above it.
                            if (digitVOffset < 0) digitVOffset = 0;
                            // Draw the graphical digit itself
                            gfx.DrawImage(digitImg, displayArea.Right - currentXEdge - digitWidth, displayArea.Top + digitVOffset, digitWidth, digitHeight);

                            // Draw the image of a dot, if one was set last time around (before saving the digit just written)
                            if (isDotSet)
                            {
                                Image dotImg = device.GetDigitDot();
                                int dotWidth = Convert.ToInt32(Math.Ceiling(dotImg.Width * digitScale), new System.Globalization.CultureInfo("en-US"));
                                int dotHeight = Convert.ToInt32(Math.Ceiling(dotImg.Height * digitScale), new System.Globalization.CultureInfo("en-US"));
                                // The dot is centered on the boundary between this digit and the
                                // one to its right, with its top two dot heights above the digit's
                                // bottom.
                                gfx.DrawImage(
                                    dotImg,
                                    displayArea.Right - currentXEdge - (dotWidth / 2),
                                    (displayArea.Top + digitVOffset + digitHeight) - (dotHeight * 2),
                                    dotWidth,
                                    dotHeight);
                                isDotSet = false;
                            }

                            // Move the current x edge
                            currentXEdge += digitWidth;
                        }
                    }
                }
            } catch {
                // A bitmap that could not be drawn is released before the error goes on
                if (bitmap != null) bitmap.Dispose();
                throw;
            } finally {
                // Clean up static class object references
                if (gfx != null) gfx.Dispose();
                if (textFont != null) textFont.Dispose();
                if (rateTextBrush != null) rateTextBrush.Dispose();
                if (totalTextBrush != null) totalTextBrush.Dispose();
            }

            // Finally, render the bitmap
            picBox.Image = bitmap;
        }
        #endregion
    }



}
