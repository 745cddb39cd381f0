/*
 * Builds a certificate image from a template image loaded from disk. It writes the text fields at
 * fixed pixel positions in a 28-pixel bold italic Arial font, pastes two scaled logos and the
 * candidate photo, and saves the result as a JPEG. The issue date is today, and the expiry date is
 * today plus a number of months. ScaleImage fits any image inside a box and keeps its aspect
 * ratio, and RescaleDiskImage uses it to rewrite an image file in place.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Linq;
using System.Drawing.Imaging;

namespace HotWork
{
    public class CertificateFactory
    {
        /// <summary>
        /// All positions are hard-coded pixels, down to logos at y=1600, so the template must be
        /// tall enough to hold them. WIDE sets the width of the right-hand column, and HIGH is used
        /// as the height of every text box. The method returns the OutImage path it wrote to.
        /// </summary>
        public static string MakeCertificate(int WIDE,int HIGH,string NameText, string SiteContact,string CompanyName, string SiteName, string SiteContactNumber,
            string sNewImage,string sInsurerLogo, string sUserPhoto,string sLogo1, string ExpiryMonths,string OutImage)
        {
            try {
                // All four paths must load as images; any failure at any step lands in the catch
                // below. Every image, the graphics, the font and the formats are disposed on the way
                // out, which releases the files.
                using Image image = Image.FromFile(sNewImage);
                using Image InsurerImage = Image.FromFile(sInsurerLogo);
                using Image UserImage = Image.FromFile(sUserPhoto);
                using Image CompanyImage = Image.FromFile(sLogo1);

                using Font fnt = new Font("Arial", 28, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel);

                using Graphics graphics = Graphics.FromImage(image);
                // The date shows the day, the full month name and a four-digit year, formatted
                // with the current culture.
                var sJobDate = DateTime.Now.ToString("dd MMMM yyyy");
                int iExpiryMonths = 12;
                // A null or empty value, or text that is not a number, falls back to twelve months.
                // For example, "6" gives an expiry six months from today.
                if(string.IsNullOrEmpty(ExpiryMonths))
                {
                    ExpiryMonths = "12";
                }
                if(!int.TryParse(ExpiryMonths,out iExpiryMonths))
                {
                    iExpiryMonths = 12;
                }
                var sJobExpireDate = DateTime.Now.AddMonths(iExpiryMonths).ToString("dd MMMM yyyy");
                // Centres text horizontally only, so each string starts at the top edge of its
                // rectangle.
                using StringFormat format2 = new StringFormat();
                format2.Alignment = StringAlignment.Center;
                // The right column runs from x=400 to the full width; WIDE=1240, for example,
                // gives a box 840 pixels wide. The contact name goes at y=590 and the number at
                // y=700.
                RectangleF rect1 = new RectangleF(400, 590, WIDE-400, HIGH);

                graphics.DrawString(SiteContact, fnt, Brushes.Black, rect1, format2);

                RectangleF rect3 = new RectangleF(400, 700, WIDE-400, HIGH);

                graphics.DrawString(SiteContactNumber, fnt, Brushes.Black, rect3, format2);


                // The left column is 400 pixels wide from x=65 and holds, top to bottom, the name,
                // company, issue date, site name and expiry date.
                RectangleF rect6 = new RectangleF(65, 660, 400, HIGH);

                graphics.DrawString(NameText, fnt, Brushes.Black, rect6, format2);
                
                RectangleF rect4 = new RectangleF(65, 825, 400, HIGH);

                graphics.DrawString(CompanyName, fnt, Brushes.Black, rect4, format2);

                RectangleF rect5 = new RectangleF(65, 1015, 400, HIGH);

                graphics.DrawString(sJobDate, fnt, Brushes.Black, rect5, format2);
                RectangleF rect2 = new RectangleF(65, 1150, 400, HIGH);

                graphics.DrawString(SiteName, fnt, Brushes.Black, rect2, format2);

                RectangleF rect7 = new RectangleF(65, 1380, 400, HIGH);

                graphics.DrawString(sJobExpireDate, fnt, Brushes.Black, rect7, format2);

                // Both logos are fitted inside 300×100 at y=1600. The insurer logo sits at x=70,
                // and the company logo ends 75 pixels from the right edge, placed using its scaled
                // width.
                using Image newInsurerImage = ScaleImage(InsurerImage, 300, 100);
                graphics.DrawImage(newInsurerImage, new PointF(70, 1600));
                using Image newCompanyImage = ScaleImage(CompanyImage, 300, 100);
                graphics.DrawImage(newCompanyImage, new PointF(WIDE - newCompanyImage.Width-75, 1600));
                // The photo is drawn at its own size, with no scaling.
                graphics.DrawImage(UserImage, new PointF(160, 160));
                image.Save(OutImage, ImageFormat.Jpeg);
                return OutImage;
            } catch (Exception ex)
            {
                // Only the message text is kept, inside a plain Exception, so callers see a single
                // exception type.
                throw new Exception(string.Format("Certificate creation failed {0}", ex.Message));
            }
        }
        /// <summary>
        /// Uses the smaller of the two ratios so that both sides fit. For example, 600×400 in a
        /// 300×100 box gives ratioX 0.5 and ratioY 0.25, so the result is 150×100. Images smaller
        /// than the box are enlarged.
        /// </summary>
        public static Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            try
            {
                var ratioX = (double)maxWidth / image.Width;
                var ratioY = (double)maxHeight / image.Height;
                var ratio = Math.Min(ratioX, ratioY);

                // Casting truncates the sizes, so a very thin image keeps a side of one pixel
                // rather than zero.
                var newWidth = Math.Max(1, (int)(image.Width * ratio));
                var newHeight = Math.Max(1, (int)(image.Height * ratio));

                var newImage = new Bitmap(newWidth, newHeight);
                using (var graphics = Graphics.FromImage(newImage))
                    graphics.DrawImage(image, 0, 0, newWidth, newHeight);

                return newImage;
            }
            catch (Exception ex)
            { 
                // On any failure this returns a blank bitmap the full size of the box instead of
                // throwing.
                return new Bitmap(maxWidth,maxHeight);
            }
        }
        /// <summary>
        /// Overwrites the file at ImagePath with a copy fitted to the box, in the file's own format.
        /// Errors go to the console and are not thrown.
        /// </summary>
        public static void RescaleDiskImage(string ImagePath, int maxWidth, int maxHeight)
        {
            try
            {
                Image scaledImage = null;
                ImageFormat format = null;
                using (Image originalImage = Image.FromFile(ImagePath))
                {
                    format = originalImage.RawFormat;
                    // The scaled copy is made inside the using block, so the file that
                    // Image.FromFile holds open is released before Save writes to the same path.
                    scaledImage = ScaleImage(originalImage, maxWidth, maxHeight);
                }
                using (scaledImage)
                    scaledImage.Save(ImagePath, format);
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}",ex.Message);
            }
        }
    }
}
