/*
 * Produces new images from System.Drawing images: it overlays one image on another, places one
 * beside another, or redraws one through a colour matrix to make it grey or faint. Every public
 * method takes the same static lock. All but the positioned Merge keep their result in a weak
 * table keyed by the source image instances, so repeated calls with the same instances return the
 * very same bitmap. Results are fresh bitmaps drawn with Graphics.DrawImage, and the sources are
 * only read.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace System.Drawing
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Serialises all five methods, so cache lookups, cache inserts and GDI+ drawing from two
        /// calls never interleave, and each cached result is built at most once per key.
        /// </summary>
        private static readonly Object Sm_lock = new Object();

        /// <summary>
        /// Each output colour channel becomes 0.3 of the input red plus 0.59 of green plus 0.11 of
        /// blue, while alpha passes through. The weights add to 1, so white stays white. A pixel of
        /// 200, 100, 50 becomes about 124.5 on all three channels.
        /// </summary>
        private static readonly ColorMatrix Sm_toGreyScaleColorMatrix = new ColorMatrix(new float[][]
                                   {
                                       new float[] { .3f, .3f, .3f, 0, 0},
                                       new float[] { .59f, .59f, .59f, 0, 0},
                                       new float[] { .11f, .11f, .11f, 0, 0},
                                       new float[] { 0, 0, 0, 1, 0},
                                       new float[] { 0, 0, 0, 0, 1}
                                   });

        /// <summary>
        /// This is the identity matrix apart from the alpha scale, so colours stay and opacity
        /// drops to a third: a fully opaque pixel at alpha 255 ends near 84.
        /// </summary>
        private static readonly ColorMatrix Sm_toSemiTransparentColorMatrix = new ColorMatrix { Matrix33 = 0.33f };

        /// <summary>
        /// Pair results are cached in two levels: the outer table is keyed by the base image and
        /// the inner one by the other image. Keys compare by reference, and an entry lives only as
        /// long as its key image is reachable.
        /// </summary>
        private static readonly Runtime.CompilerServices.ConditionalWeakTable<Image, Runtime.CompilerServices.ConditionalWeakTable<Image, Image>>
            Sm_padLeftCache = new Runtime.CompilerServices.ConditionalWeakTable<Image, Runtime.CompilerServices.ConditionalWeakTable<Image, Image>>();

        private static readonly Runtime.CompilerServices.ConditionalWeakTable<Image, Runtime.CompilerServices.ConditionalWeakTable<Image, Image>>
            Sm_mergedCache = new Runtime.CompilerServices.ConditionalWeakTable<Image, Runtime.CompilerServices.ConditionalWeakTable<Image, Image>>();

        private static readonly Runtime.CompilerServices.ConditionalWeakTable<Image, Image>
            Sm_toGreyScaleCache = new Runtime.CompilerServices.ConditionalWeakTable<Image, Image>();

        private static readonly Runtime.CompilerServices.ConditionalWeakTable<Image, Image>
            Sm_toSemiTransparentCache = new Runtime.CompilerServices.ConditionalWeakTable<Image, Image>();


        /// <summary>
        /// Merges two images together at specified location.
        /// </summary>
        /// <param name="a_this">The a_this.</param>
        /// <param name="a_other">The a_other.</param>
        /// <param name="a_location">The a_location.</param>
        public static Image Merge(this Image a_this, Image a_other, Point a_location)
        {
            lock (Sm_lock)
            {
                var left = a_this.Width;
                var top = a_this.Height;
                var width = a_other.Width;
                var height = a_other.Height;
                // This overload is not cached. The canvas takes the larger size in each dimension
                // without regard to a_location, so a 16 by 16 base with an 8 by 8 overlay at 12,
                // 12 stays 16 by 16, and the overlay's last 4 pixels each way fall outside it.
                var newBitmap = new Bitmap(Math.Max(left, width), Math.Max(top, height));

                using (var graphics = Graphics.FromImage(newBitmap))
                {
                    graphics.DrawImage(a_this, 0, 0, left, top);
                    // The overlay is drawn second, so it covers the base where the two overlap.
                    graphics.DrawImage(a_other, a_location.X, a_location.Y, width, height);
                }
                return newBitmap;
            }
        }

        /// <summary>
        /// Merges the specified two.
        /// </summary>
        /// <param name="a_this">The a_this.</param>
        /// <param name="a_other">The a_other.</param>
        public static Image Merge(this Image a_this, Image a_other)
        {
            lock (Sm_lock)
            {
                // Returns the cached bitmap for this exact pair when one exists. Every caller gets
                // the same Image instance, so disposing it affects later calls that receive it
                // from the cache.
                return Sm_mergedCache
                    .GetValue(a_this, _ => new Runtime.CompilerServices.ConditionalWeakTable<Image, Image>())
                    .GetValue(a_other, _ =>
                    {
                        var left = a_this.Width;
                        var top = a_this.Height;
                        var width = a_other.Width;
                        var height = a_other.Height;
                        var newBitmap = new Bitmap(Math.Max(left, width), Math.Max(top, height));

                        using (var graphics = Graphics.FromImage(newBitmap))
                        {
                            graphics.DrawImage(a_this, 0, 0, left, top);
                            // Both images sit at the origin, with the other image drawn over the
                            // base.
                            graphics.DrawImage(a_other, 0, 0, width, height);
                        }
                        return newBitmap;
                    });
            }
        }

        /// <summary>
        /// Places the other image to the left of this one.
        /// </summary>
        /// <param name="a_this">The a_this.</param>
        /// <param name="a_other">The a_other.</param>
        public static Image PadLeft(this Image a_this, Image a_other)
        {
            lock (Sm_lock)
            {
                return Sm_padLeftCache
                    .GetValue(a_this, _ => new Runtime.CompilerServices.ConditionalWeakTable<Image, Image>())
                    .GetValue(a_other, _ =>
            {
                var left = a_this.Width;
                var top = a_this.Height;
                var width = a_other.Width;
                var height = a_other.Height;
                // The width is the sum of both widths and the height is the larger height: a 16 by
                // 16 base and an 8 by 12 other image give 24 by 16. Areas neither image covers
                // stay transparent in this ARGB bitmap.
                var newBitmap = new Bitmap(left + width, Math.Max(top, height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                using (var graphics = Graphics.FromImage(newBitmap))
                {
                    graphics.DrawImage(a_other, 0, 0, width, height);
                    // The base is offset by the other image's width, so the other image fills
                    // columns 0 to width and the base follows to its right.
                    graphics.DrawImage(a_this, width, 0, left, top);
                }
                return newBitmap;
            });
            }
        }

        public static Image ToGreyScale(this Image a_this)
        {
            lock (Sm_lock)
            {
                return Sm_toGreyScaleCache.GetValue(a_this, _ =>
                {
                    var left = a_this.Width;
                    var top = a_this.Height;

                    var newBitmap = new Bitmap(left, top);

                    using (var graphics = Graphics.FromImage(newBitmap))
                    {
                        // create a color matrix object  
                        using (var imgAttribute = new ImageAttributes())
                        {
                            // set the color matrix attribute  
                            imgAttribute.SetColorMatrix(Sm_toGreyScaleColorMatrix);

                            // draw the original image on the new image 
                            // using the grayscale color matrix  
                            graphics.DrawImage(a_this, new Rectangle(0, 0, left, top), 0, 0, left, top,
                                GraphicsUnit.Pixel, imgAttribute);
                        }
                    }

                    return newBitmap;
                });
            }
        }

        public static Image ToTransparent(this Image a_this)
        {
            lock (Sm_lock)
            {
                // Works like ToGreyScale, but uses the alpha-scaling matrix and its own cache, so
                // a grey version and a faint version of one image are stored apart.
                return Sm_toSemiTransparentCache.GetValue(a_this, _ =>
                {
                    var left = a_this.Width;
                    var top = a_this.Height;

                    var newBitmap = new Bitmap(left, top);

                    using (var graphics = Graphics.FromImage(newBitmap))
                    {
                        // create a color matrix object  
                        using (var imgAttribute = new ImageAttributes())
                        {
                            // set the color matrix attribute  
                            imgAttribute.SetColorMatrix(Sm_toSemiTransparentColorMatrix);

                            // draw the original image on the new image 
                            // using the semi-transparent color matrix  
                            graphics.DrawImage(a_this, new Rectangle(0, 0, left, top), 0, 0, left, top,
                                GraphicsUnit.Pixel, imgAttribute);
                        }
                    }

                    return newBitmap;
                });
            }
        }
    }
}
