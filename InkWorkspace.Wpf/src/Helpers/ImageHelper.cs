/*
 * Finds the visible part of a bitmap and decodes an image cropped to it. GetCroppingRect scans
 * each pixel's alpha byte for the bounds of the visible pixels. It returns those bounds with a
 * flag, which fit the rect and isCropped arguments that CropImage takes. When the flag is false,
 * CropImage decodes the stream as it is. Otherwise it decodes only the bounded pixels and
 * re-encodes them as PNG before loading.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace InkWorkspace.Wpf.Helpers
{
    public class ImageHelper
    {
        /// <summary>
        /// The bounds of the pixels that are not fully transparent, and whether a transparent
        /// margin lies around them. A logo with no such margin, or with no visible pixel at all,
        /// gives its full size and false.
        /// </summary>
        public static (Rect, bool) GetCroppingRect(WriteableBitmap writeableBitmap)
        {
            var width = writeableBitmap.PixelWidth;
            var height = writeableBitmap.PixelHeight;
            // BGRA, four bytes a pixel, alpha last.
            var pixels = writeableBitmap.PixelBuffer.ToArray();

            // Left and top start past the last column and row, and right and bottom start at -1,
            // so the first visible pixel sets all four; right still at -1 afterwards means no
            // pixel was visible.
            var left = width;
            var top = height;
            var right = -1;
            var bottom = -1;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Offset of a pixel's alpha byte: in a bitmap 10 wide, x=2 and y=1 give
                    // (1*10+2)*4+3 = 51.
                    if (pixels[(y * width + x) * 4 + 3] == 0)
                    {
                        continue;
                    }

                    left = Math.Min(left, x);
                    top = Math.Min(top, y);
                    right = Math.Max(right, x);
                    bottom = Math.Max(bottom, y);
                }
            }

            var fullRect = new Rect(0, 0, width, height);
            if (right < 0)
            {
                return (fullRect, false);
            }

            // The bounds are inclusive, hence the +1: visible pixels from x=3 to x=7 give a width
            // of 5.
            var rect = new Rect(left, top, right - left + 1, bottom - top + 1);
            // Equal to fullRect only when visible pixels touch all four edges, so any transparent
            // border gives true.
            return (rect, rect != fullRect);
        }

        /// <summary>
        /// Decodes the image in the stream and, when isCropped is set, keeps only the part inside
        /// rect.
        /// </summary>
        public static async Task<BitmapImage> CropImage(IRandomAccessStream stream, Rect rect, bool isCropped)
        {
            var bitmapImage = new BitmapImage();

            if (!isCropped)
            {
                await bitmapImage.SetSourceAsync(stream);
                return bitmapImage;
            }

            var decoder = await BitmapDecoder.CreateAsync(stream);
            // When rect comes from GetCroppingRect it holds whole numbers, so these casts lose
            // nothing.
            var transform = new BitmapTransform
            {
                Bounds = new BitmapBounds
                {
                    X = (uint)rect.X,
                    Y = (uint)rect.Y,
                    Width = (uint)rect.Width,
                    Height = (uint)rect.Height
                }
            };
            var pixelData = await decoder.GetPixelDataAsync(
                BitmapPixelFormat.Bgra8,
                BitmapAlphaMode.Premultiplied,
                transform,
                ExifOrientationMode.IgnoreExifOrientation,
                ColorManagementMode.DoNotColorManage);

            using (var croppedStream = new InMemoryRandomAccessStream())
            {
                var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, croppedStream);
                // The width and height must match the transform's bounds, because pixelData holds
                // Width*Height*4 bytes of Bgra8.
                encoder.SetPixelData(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Premultiplied,
                    (uint)rect.Width,
                    (uint)rect.Height,
                    decoder.DpiX,
                    decoder.DpiY,
                    pixelData.DetachPixelData());
                await encoder.FlushAsync();

                // Encoding leaves the stream's position at its end; rewinding lets SetSourceAsync
                // read the PNG from the start.
                croppedStream.Seek(0);
                await bitmapImage.SetSourceAsync(croppedStream);
            }

            return bitmapImage;
        }
    }
}
