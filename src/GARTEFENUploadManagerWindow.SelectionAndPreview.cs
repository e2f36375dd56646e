/*
 * Shows a preview of the file in the selected upload-grid row in imgThumbnailImage, and records
 * which row was right-clicked for the context menu. Left clicks and Up/Down key presses drive the
 * preview, and only while isThumbnailVisible is set. JPEG files are loaded straight from the
 * item's UploadStream into a BitmapImage. GIF and BMP files are first decoded with ImageTools and
 * re-encoded as JPEG into a MemoryStream. Every decode path rewinds UploadStream to offset 0
 * afterwards, whether it succeeds or fails, because the same stream is read again for the upload
 * and for the next preview. Images that fit the left column are shown at native size; larger ones
 * are scaled uniformly.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Media;
using System.Linq;
using TeldaLin.GARTEFENClasses;
using TeldaLin.GARTEFENControls;

using ImageTools;
using ImageTools.IO.Gif;
using ImageTools.IO.Jpeg;
using ImageTools.IO.Bmp;


namespace TeldaLin
{
    public partial class GARTEFENUploadManagerWindow : UserControl
    {
        #region Private UI Methods

        /// <summary>
        /// Records which row was right-clicked by storing its bound item in the Tag of rightMouseClickMenu, so the
        /// context menu can read the item it applies to.
        /// </summary>
        private void GARTEFENUploadDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests at the pointer position, taken relative to the root because GetPosition is
            // given null, among the elements inside this control. Only DataGridRow elements are
            // kept, so cells, text blocks and other elements under the pointer are filtered out.
            var q = from c in VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), this)
                            where c is System.Windows.Controls.DataGridRow
                            select ((System.Windows.Controls.DataGridRow)c);

            // FirstOrDefault yields null when the click lands outside any row, for example on a
            // column header or on the empty area below the last row.
            var row = q.FirstOrDefault();
            if (row != null)
            {
                // A row's DataContext is the item bound to it, so the context menu can act on that
                // item without knowing the row.
                this.rightMouseClickMenu.Tag = ((FrameworkElement)row).DataContext;
            }
            else
            {
                // Clearing Tag stops a click off the rows from leaving the previously
                // right-clicked item attached to the menu.
                this.rightMouseClickMenu.Tag = null;
            }
        }

        /// <summary>
        /// Previews the file in the clicked row. It finds the row by hit-testing in the same way as
        /// the right-click handler, then chooses a decoding path by file extension.
        /// </summary>
        private void GARTEFENUploadDataGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // No decoding work is done while the thumbnail panel is hidden.
            if (!isThumbnailVisible)
            {
                return;
            }

            var q = from c in VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), this)
                    where c is System.Windows.Controls.DataGridRow
                    select ((System.Windows.Controls.DataGridRow)c);

            var row = q.FirstOrDefault();

            if (row != null)
            {
                // The cast assumes each row is bound to a GARTEFENFileItem; a row bound to any
                // other type throws InvalidCastException here.
                var item = (GARTEFENFileItem)((FrameworkElement)row).DataContext;

                // Items that are currently uploading are not previewed, so this handler neither
                // reads nor rewinds a stream that the upload is consuming.
                if (item.FileUploadStatus == GARTEFENConstants.FileUploadStatus.UP_LOADING)
                {
                    return;
                }

                var extension = string.Empty;
                try
                {
                    // Path.GetExtension returns an empty string for a name without an extension,
                    // which falls through to the not-supported image. An exception, for example
                    // from invalid path characters, is reported through FireOnErrorEvent and
                    // leaves the current preview unchanged.
                    extension = System.IO.Path.GetExtension(item.FileName);
                }
                catch (Exception exc)
                {
                    FireOnErrorEvent("There was an error reading your file extension information for preview", exc.Message, exc.StackTrace);
                    return;
                }

                // ToUpper makes the match case-insensitive, so "photo.JpG" gives ".JPG" and takes
                // the JPEG branch.
                switch (extension.ToUpper())
                {
                    case ".JPEG":
                    case ".JPG":
                        {
                            BitmapImage bitmapImg = new BitmapImage();

                            try
                            {
                                // SetSource reads the JPEG data from wherever UploadStream is
                                // currently positioned, so it depends on earlier reads having
                                // rewound the stream.
                                bitmapImg.SetSource(item.UploadStream);


                                int width = bitmapImg.PixelWidth;
                                int height = bitmapImg.PixelHeight;

                                imgThumbnailImage.Source = bitmapImg;

                                // The width is compared against the first column's
                                // GridLength.Value, which is a pixel count only when that column
                                // is sized in pixels. With a 400-pixel column and a LeftPanel
                                // height of 500, a 300x200 image gets Stretch.None and is shown at
                                // native size. An 800x600 image gets Stretch.Uniform, which scales
                                // it down while keeping its aspect ratio.
                                if (width <= this.MainControlPanel.ColumnDefinitions[0].Width.Value && height <= this.LeftPanel.Height)
                                {
                                    imgThumbnailImage.Stretch = Stretch.None;
                                }
                                else
                                {
                                    imgThumbnailImage.Stretch = Stretch.Uniform;
                                }

                                // Rewinding puts the stream back at its first byte, so the upload
                                // and later previews read the whole file.
                                item.UploadStream.Seek(0, SeekOrigin.Begin);
                                bitmapImg = null;
                                // Returning here has the same effect as the break after the block,
                                // because no code follows the switch.
                                return;
                            }
                            catch (Exception)
                            {
                                // The stream is also rewound on failure, so a corrupt or
                                // mislabelled file does not leave the upload with a partly read
                                // stream.
                                item.UploadStream.Seek(0, SeekOrigin.Begin);
                                bitmapImg = null;

                                imgThumbnailImage.Stretch = Stretch.None;
                                // On failure a generic preview image from the assembly's
                                // Content/Images resources is shown instead of the file.
                                imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW.png", UriKind.Relative));
                            }
                        }
                        break;
                    case ".GIF":
                        {
                            try
                            {
                                BitmapImage bitmapImg = new BitmapImage();
                                ExtendedImage jpeg = new ExtendedImage();
                                GifDecoder decoder = new GifDecoder();

                                // GIF data is not passed to BitmapImage directly. ImageTools
                                // decodes it into an ExtendedImage, and the result is re-encoded
                                // as JPEG below, so SetSource here only ever receives JPEG data.
                                decoder.Decode(jpeg, item.UploadStream);

                                // The MemoryStream holds the re-encoded JPEG only for as long as
                                // SetSource needs to read it, and is disposed when the using block
                                // ends.
                                using (MemoryStream stream = new MemoryStream())
                                {
                                    JpegEncoder encoder = new JpegEncoder();

                                    encoder.Encode(jpeg, stream);

                                    bitmapImg.SetSource(stream);

                                    int width;
                                    int height;

                                    width = bitmapImg.PixelWidth;
                                    height = bitmapImg.PixelHeight;

                                    // This is the same fit test as in the JPEG branch, written the
                                    // other way round: exceeding either the column width or the
                                    // panel height switches to uniform scaling.
                                    if (width > this.MainControlPanel.ColumnDefinitions[0].Width.Value || height > this.LeftPanel.Height)
                                    {
                                        imgThumbnailImage.Stretch = Stretch.Uniform;
                                    }
                                    else
                                    {
                                        imgThumbnailImage.Stretch = Stretch.None;
                                    }

                                    // The source stream is rewound as soon as decoding has
                                    // finished, before the new image is assigned to the preview.
                                    item.UploadStream.Seek(0, SeekOrigin.Begin);
                                    imgThumbnailImage.Source = bitmapImg;
                                    bitmapImg = null;
                                }
                            }
                            catch (Exception)
                            {
                                // On a decode or encode failure the stream is rewound and the
                                // generic preview image is shown, as in the JPEG branch.
                                item.UploadStream.Seek(0, SeekOrigin.Begin);

                                imgThumbnailImage.Stretch = Stretch.None;
                                imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW.png", UriKind.Relative));
                            }
                        } break;

                    // BMP goes through the same decode-then-re-encode-as-JPEG route as GIF; only
                    // the decoder differs.
                    case ".BMP":
                        {
                            try
                            {
                                BitmapImage bitmapImg = new BitmapImage();
                                ExtendedImage jpeg = new ExtendedImage();
                                BmpDecoder decoder = new BmpDecoder();

                                decoder.Decode(jpeg, item.UploadStream);

                                using (MemoryStream stream = new MemoryStream())
                                {
                                    JpegEncoder encoder = new JpegEncoder();
                                    encoder.Encode(jpeg, stream);

                                    bitmapImg.SetSource(stream);
                                    int width = bitmapImg.PixelWidth;
                                    int height = bitmapImg.PixelHeight;

                                    if (width > this.MainControlPanel.ColumnDefinitions[0].Width.Value 
                                        || height > this.LeftPanel.Height)
                                    {
                                        imgThumbnailImage.Stretch = Stretch.Uniform;
                                    }
                                    else
                                    {
                                        imgThumbnailImage.Stretch = Stretch.None;
                                    }

                                    item.UploadStream.Seek(0, SeekOrigin.Begin);
                                    imgThumbnailImage.Source = bitmapImg;
                                    bitmapImg = null;
                                }
                            }
                            catch (Exception)
                            {
                                item.UploadStream.Seek(0, SeekOrigin.Begin);

                                imgThumbnailImage.Stretch = Stretch.None;
                                imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW.png", UriKind.Relative));
                            }
                        } break;

                    // Any other extension, including an empty one, shows the not-supported image
                    // without reading the stream.
                    default:
                        {
                            imgThumbnailImage.Stretch = Stretch.None;
                            imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW_NOT_SUPPORTED.png", UriKind.Relative));
                        } break;
                }
            }
        }

        /// <summary>
        /// Keyboard counterpart of the left-click handler. On Up or Down it previews the item at
        /// the grid's selected index, using the same extension dispatch, fit test and stream
        /// rewinding.
        /// </summary>
        private void GARTEFENUploadDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (!isThumbnailVisible)
            {
                return;
            }

            // Only key events that originate on the DataGrid itself are handled, not those raised
            // from an element inside a cell.
            if (e.OriginalSource is DataGrid)
            {
                switch (e.Key)
                {
                    case Key.Up:
                    case Key.Down:
                        {
                            // The key is marked handled before any preview work, even when a check
                            // further down returns early.
                            e.Handled = true;

                            // The index is the grid's selection as it stands when this handler
                            // runs.
                            var index = GARTEFENUploadDataGrid.GartefenDataGrid.SelectedIndex;

                            BitmapImage bitmapImg = new BitmapImage();

                            // The selected index is mapped to its file item through
                            // gartefenDataUploadItem.
                            GARTEFENFileItem item = gartefenDataUploadItem.GetItemAt(index);

                            // Uploading items are skipped, as in the click handler, so their
                            // stream is left untouched.
                            if (item.FileUploadStatus == GARTEFENConstants.FileUploadStatus.UP_LOADING)
                            {
                                return;
                            }

                            if (item != null)
                            {
                                var filename = item.FileName;

                                var extension = string.Empty;
                                try
                                {
                                    extension = System.IO.Path.GetExtension(filename);
                                }
                                catch (Exception exc)
                                {
                                    FireOnErrorEvent("There was an error reading your file extension information for preview", exc.Message, exc.StackTrace);
                                    return;
                                }

                                // width and height are declared once here and shared by the three
                                // decoding branches.
                                int width;
                                int height;
                                

                                switch (extension.ToUpper())
                                {
                                    case ".JPEG":
                                    case ".JPG":
                                        {
                                            try
                                            {
                                                // The BitmapImage created at the start of the
                                                // Up/Down case is reused here, and also by the GIF
                                                // and BMP branches as the target for their
                                                // re-encoded JPEG.
                                                bitmapImg.SetSource(item.UploadStream);
                                                width = bitmapImg.PixelWidth;
                                                height = bitmapImg.PixelHeight;

                                                if (width > this.MainControlPanel.ColumnDefinitions[0].Width.Value
                                                    || height > this.LeftPanel.Height)
                                                {
                                                    imgThumbnailImage.Stretch = Stretch.Uniform;
                                                }
                                                else
                                                {
                                                    imgThumbnailImage.Stretch = Stretch.None;
                                                }

                                                // The stream is rewound before the image is
                                                // assigned, as in every other decoding branch.
                                                item.UploadStream.Seek(0, SeekOrigin.Begin);
                                                imgThumbnailImage.Source = bitmapImg;
                                                bitmapImg = null;
                                            }
                                            catch (Exception)
                                            {
                                                item.UploadStream.Seek(0, SeekOrigin.Begin);
                                                bitmapImg = null;

                                                imgThumbnailImage.Stretch = Stretch.None;
                                                // The fallback is the same generic preview resource
                                                // that the click handler uses for unreadable files.
                                                imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW.png", UriKind.Relative));
                                            }
                                        }
                                        break;
                                    case ".GIF":
                                        {
                                            try
                                            {
                                                
                                                ExtendedImage jpeg = new ExtendedImage();
                                                GifDecoder decoder = new GifDecoder();


                                                // The GIF is decoded from the current stream
                                                // position, so this depends on every earlier reader
                                                // having rewound it.
                                                decoder.Decode(jpeg, item.UploadStream);

                                                using (MemoryStream stream = new MemoryStream())
                                                {
                                                    JpegEncoder encoder = new JpegEncoder();

                                                    encoder.Encode(jpeg, stream);

                                                    bitmapImg.SetSource(stream);
                                                    width = bitmapImg.PixelWidth;
                                                    height = bitmapImg.PixelHeight;

                                                    if (width > this.MainControlPanel.ColumnDefinitions[0].Width.Value
                                                        || height > this.LeftPanel.Height)
                                                    {
                                                        imgThumbnailImage.Stretch = Stretch.Uniform;
                                                    }
                                                    else
                                                    {
                                                        imgThumbnailImage.Stretch = Stretch.None;
                                                    }

                                                    item.UploadStream.Seek(0, SeekOrigin.Begin);
                                                    imgThumbnailImage.Source = bitmapImg;
                                                    bitmapImg = null;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                item.UploadStream.Seek(0, SeekOrigin.Begin);
                                                bitmapImg = null;

                                                imgThumbnailImage.Stretch = Stretch.None;
                                                imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW.png", UriKind.Relative));
                                            }
                                        } break;
                                    case ".BMP":
                                        {
                                            try
                                            {
                                                ExtendedImage jpeg = new ExtendedImage();
                                                BmpDecoder decoder = new BmpDecoder();

                                                // BMP data is decoded with ImageTools and then
                                                // re-encoded as JPEG, just as in the GIF branch.
                                                decoder.Decode(jpeg, item.UploadStream);
                                                using (MemoryStream stream = new MemoryStream())
                                                {
                                                    JpegEncoder encoder = new JpegEncoder();

                                                    encoder.Encode(jpeg, stream);

                                                    bitmapImg.SetSource(stream);
                                                    width = bitmapImg.PixelWidth;
                                                    height = bitmapImg.PixelHeight;

                                                    if (width > this.MainControlPanel.ColumnDefinitions[0].Width.Value
                                                    || height > this.LeftPanel.Height)
                                                    {
                                                        imgThumbnailImage.Stretch = Stretch.Uniform;
                                                    }
                                                    else
                                                    {
                                                        imgThumbnailImage.Stretch = Stretch.None;
                                                    }

                                                    item.UploadStream.Seek(0, SeekOrigin.Begin);
                                                    imgThumbnailImage.Source = bitmapImg;
                                                    bitmapImg = null;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                item.UploadStream.Seek(0, SeekOrigin.Begin);
                                                bitmapImg = null;

                                                imgThumbnailImage.Stretch = Stretch.None;
                                                imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW.png", UriKind.Relative));
                                            }
                                        } break;

                                    default:
                                        {
                                            // For unsupported extensions the prepared BitmapImage
                                            // is discarded without being used.
                                            bitmapImg = null;

                                            imgThumbnailImage.Stretch = Stretch.None;
                                            imgThumbnailImage.Source = new BitmapImage(new Uri(@"/TeldaLin;component/Content/Images/IMG_PREVIEW_NOT_SUPPORTED.png", UriKind.Relative));
                                        } break;
                                }

                                // Returns once a preview has been set, so the outer break is not
                                // reached after a successful preview.
                                return;
                            }

                        }
                        break;
                    // All other keys are left for the grid to handle normally.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the thumbnail preview.
        /// </summary>
        private void ResetPreviewImage()
        {
            // Only the image source is cleared; Stretch and every item's stream are left as they
            // are.
            imgThumbnailImage.Source = null;
        }

        #endregion
    }
}
