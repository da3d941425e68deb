/*
 * Sizes Unity UI Images to their sprites, reads an image file's width and height from its header
 * bytes without decoding the pixels, resamples a Texture2D by area averaging, picks a square
 * power-of-two size, trims transparent borders, and switches a grey shader property on an Image.
 * The Image helpers log through MTDebug and return when given null. The texture methods build a
 * new RGBA32 Texture2D, or hand back the source when no resize is needed, and call Apply only when
 * apply is true. ScaleTexture2D by factors and ScaleTexture2DToNearestSquarePOT both compute a
 * target size and pass it to the width/height ScaleTexture2D overload.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;

namespace QuabeRex.Utils
{
    public static class ImageUtil
    {
        /// <summary>
        /// 根据sprite的大小,设置image的大小
        /// </summary>
        /// <param name="image"></param>
        public static void SetSizeAsSpriteNativeSize(this Image image)
        {
            if (image != null)
            {
                Sprite sprite = image.sprite;
                if (sprite != null)
                {
                    // Dividing the sprite's pixel rect by image.pixelsPerUnit converts it to
                    // RectTransform units; a 200-pixel-wide sprite with pixelsPerUnit 2 gives a
                    // width of 100.
                    float width = sprite.rect.width / image.pixelsPerUnit;
                    float height = sprite.rect.height / image.pixelsPerUnit;
                    // Collapsing the anchors to one point makes sizeDelta equal the rect's real
                    // size; with stretched anchors, sizeDelta would only be an offset from the
                    // anchor span.
                    image.rectTransform.anchorMax = image.rectTransform.anchorMin;
                    image.rectTransform.sizeDelta = new Vector2(width, height);
                }
                else
                {
                    MTDebug.LogError("[ImageUtil]SetSizeAsSpriteNativeSize: sprite = null");
                }
            }
            else
            {
                MTDebug.LogError("[ImageUtil]SetSizeAsSpriteNativeSize: image = null");
            }
        }
        /// <summary>
        /// 设置image的图片及大小
        /// </summary>
        /// <param name="image"></param>
        /// <param name="sprite"></param>
        public static void SetImageWithSpriteNativeSize(this Image image, Sprite sprite)
        {
            if (image == null)
            {
                MTDebug.LogError("[ImageUtil]SetImageWithSpriteNativeSize: image = null");
                return;
            }

            // The sprite is assigned even when null; the sizing call then logs and leaves the rect
            // size as it was.
            image.sprite = sprite;
            SetSizeAsSpriteNativeSize(image);
        }

        /// <summary>
        /// 获取图片大小
        /// </summary>
        /// <param name="imgPath">图片路径</param>
        /// <param name="width">图片宽度</param>
        /// <param name="height">图片高度</param>
        /// <returns>获取图片大小是否成功</returns>
        public static bool GetImageSize(string imgPath, out int width, out int height)
        {
            // GIF: http://www.w3.org/Graphics/GIF/spec-gif89a.txt
            // PNG: http://en.wikipedia.org/wiki/Portable_Network_Graphics
            // JPEG: http://en.wikipedia.org/wiki/JPEG_File_Interchange_Format

            // Signature code (GIF, PNG, JPEG)
            byte[] gif = new byte[] { (byte)'G', (byte)'I', (byte)'F' };
            byte[] png = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };
            byte[] jpeg = new byte[] { 255, 216, 255 };
            
            // True only when bytes begins with every byte of sigBytes; a buffer shorter than the
            // signature never matches.
            Func<byte[], byte[], bool> check = (bytes, sigBytes) =>
            {
                if (bytes.Length < sigBytes.Length)
                    return false;

                for (int i = 0, l = sigBytes.Length; i < l; ++i)
                    if (bytes[i] != sigBytes[i])
                        return false;

                return true;
            };
            
            // The outputs are zeroed first, so every path that returns false reports 0 x 0.
            width = 0;
            height = 0;

            bool result = false;

            if (File.Exists(imgPath))
            {
                using (FileStream fs = File.OpenRead(imgPath))
                {
                    // Get file size
                    long fsLength = fs.Length;

                    // Find file signature code
                    byte[] signature = new byte[8];
                    // The 8-byte buffer fits the longest of the three signatures and is reused
                    // below to hold the dimension bytes.
                    fs.Read(signature, 0, signature.Length);

                    // Image format check
                    if (check(signature, png))
                    {
                        // The IHDR chunk data starts at byte 16: width and
                        // height are 4-byte values with most significant byte first.
                        if (fsLength > 24)
                        {
                            // Offset 16 is past the 8-byte signature plus the first chunk's 4-byte
                            // length and 4-byte type.
                            fs.Seek(16, SeekOrigin.Begin);
                            fs.Read(signature, 0, 8);

                            // Big-endian assembly: bytes 00 00 01 F4 give a width of 500.
                            width = (signature[0] << 24) | (signature[1] << 16) | (signature[2] << 8) | signature[3];
                            height = (signature[4] << 24) | (signature[5] << 16) | (signature[6] << 8) | signature[7];
                            result = true;
                        }
                    }
                    else if (check(signature, jpeg))
                    {
                        // Read the SoF0 (Start of Frame){0xFF, 0xC0} chunk to
                        // retrieve the image width and height. Usually it is
                        // near the beginning of the file, but we loop over the
                        // individual chunks in a general case.
                        fs.Seek(2, SeekOrigin.Begin);

                        // Becomes true once a frame header has been read or an end-of-image or
                        // start-of-scan marker ends the search; reading starts at offset 2, just
                        // past the two-byte start marker.
                        bool loop = false;

                        while (!loop)
                        {
                            int data;

                            // Scans forward to the next 0xFF; the byte after it is taken as the
                            // marker code, and data is -1 if the stream ends first.
                            while ((data = fs.ReadByte()) != -1)
                            {
                                if (data == 0xFF)
                                {
                                    data = fs.ReadByte();
                                    break;
                                }
                            }

                            switch (data)
                            {
                                // Start-of-frame marker codes; codes in the C0 range that are not
                                // listed fall to the default case and are skipped by their segment
                                // length.
                                case 0xC0:
                                case 0xC1:
                                case 0xC2:
                                case 0xC3:
                                case 0xC5:
                                case 0xC6:
                                case 0xC7:
                                case 0xC9:
                                case 0xCA:
                                case 0xCB:
                                case 0xCD:
                                case 0xCE:
                                case 0xCF:
                                    // The three bytes skipped are the segment's 2-byte length and
                                    // 1-byte sample precision, so the next four are height then
                                    // width, big-endian: 02 58 03 20 gives height 600 and width
                                    // 800.
                                    fs.Seek(3, SeekOrigin.Current);
                                    fs.Read(signature, 0, 4);

                                    height = (signature[0] << 8) | signature[1];
                                    width = (signature[2] << 8) | signature[3];

                                    result = true;
                                    loop = true;
                                    break;

                                // Reaching an end-of-image or start-of-scan marker before any
                                // frame header ends the search with result still false.
                                case 0xD9:
                                case 0xDA:
                                    loop = true;
                                    break;

                                // End of stream; the position check below stops the outer loop.
                                case -1:
                                    break;

                                default:
                                    {
                                        // The big-endian segment length counts its own two bytes,
                                        // hence the -2: a length of 16 skips 14 bytes to land on
                                        // the next marker.
                                        int skip_length = (fs.ReadByte() << 8) + fs.ReadByte() - 2;
                                        fs.Seek(skip_length, SeekOrigin.Current);
                                    }
                                    break;
                            }

                            // Stops also when the stream reaches the file length without a frame
                            // header, so truncated files end the loop.
                            if (loop || fs.Position >= fsLength)
                            {
                                break;
                            }
                        }
                    }
                    else if (check(signature, gif))
                    {
                        // Read the GIF "Logical Screen Width" and "Logical
                        // Screen Height" fields. Both fields are a 2-byte value
                        // with least significant byte first.
                        if (fsLength > 10)
                        {
                            // Offset 6 is just past the 6-byte GIF header, where the logical
                            // screen width begins.
                            fs.Seek(6, SeekOrigin.Begin);
                            fs.Read(signature, 0, 4);

                            // Little-endian assembly: bytes 40 01 give a width of 320.
                            width = signature[0] | (signature[1] << 8);
                            height = signature[2] | (signature[3] << 8);
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 以相同的比例来缩放Texture2D（原比例不变真机器可能会出现内存溢出的情况才需要）
        /// </summary>
        /// <param name="srcTex"></param>
        /// <param name="wScale"></param>
        /// <param name="hScale"></param>
        /// <param name="mipmap"></param>
        /// <param name="apply"></param>
        /// <param name="makeNoLongerReadable"></param>
        /// <returns></returns>
        public static Texture2D ScaleTexture2D(Texture2D srcTex, float wScale, float hScale, bool mipmap = false, bool apply = false, bool makeNoLongerReadable = false)
        {
            // Target sizes are rounded: a 1000-pixel width at scale 0.333 becomes 333.
            int destW = Mathf.RoundToInt(srcTex.width * wScale);
            int destH = Mathf.RoundToInt(srcTex.height * hScale);
            return ScaleTexture2D(srcTex, destW, destH, mipmap, apply, makeNoLongerReadable);
        }

        /// <summary>
        /// 指定宽高来缩放Texture2D（原比例不变真机器可能会出现内存溢出的情况才需要）
        /// </summary>
        /// <param name="srcTex"></param>
        /// <param name="destW"></param>
        /// <param name="destH"></param>
        /// <param name="mipmap"></param>
        /// <param name="apply"></param>
        /// <param name="makeNoLongerReadable"></param>
        /// <returns></returns>
        public static Texture2D ScaleTexture2D(Texture2D srcTex, int destW, int destH, bool mipmap = false, bool apply = false, bool makeNoLongerReadable = false)
        {
            int srcW = srcTex.width;
            int srcH = srcTex.height;
            // The same instance is returned with no copy, so mipmap, apply and
            // makeNoLongerReadable have no effect in this case.
            if (destW == srcW && destH == srcH)
            {
                return srcTex;
            }

            // Reads mip level 0 on the CPU, so the source texture has to be readable for this
            // call.
            Color32[] sColor = srcTex.GetPixels32(0);
            Color32[] dColor = new Color32[destW * destH];

            // sWScale and sHScale are how many source pixels one destination pixel spans; the
            // .9999 offsets put fsx1/fsy1 inside the last source pixel touched rather than on the
            // next one's edge.
            float wScale = (float)destW / srcW;
            float hScale = (float)destH / srcH;
            float sWScale = 1f / wScale;
            float sHScale = 1f / hScale;
            float wOffset = .9999f * sWScale;
            float hOffset = .9999f * sHScale;

            int sW = srcW;
            int dW = destW;
            int dIdx = 0;
            for (int dy = 0; dy < destH; dy++)
            {
                // Downscaling 4 rows to 2 with dy = 1: fsy = 2, fsy1 = 3.9998, so sy = 2 and sy1 =
                // 3.
                float fsy = sHScale * dy;
                float fsy1 = fsy + hOffset;
                int sy = (int)fsy;
                int sy1 = (int)fsy1;
                // sb is the covered fraction of the first source row and st the uncovered tail of
                // the last; in the example above sb = 1 and st = 0.0002.
                float sb = sy + 1 - fsy;
                float st = sy1 + 1 - fsy1;
                int xIdx = dIdx;
                for (int dx = 0; dx < destW; dx++)
                {
                    float fsx = sWScale * dx;
                    float fsx1 = fsx + wOffset;
                    int sx = (int)fsx;
                    int sx1 = (int)fsx1;
                    float sRight = sx + 1 - fsx;
                    float sLeft = sx1 + 1 - fsx1;

                    float av = 0f, rd = 0f, gr = 0f, bl = 0f;

                    int sIdx = sy * sW;
                    float cy1 = sb;
                    // Row weights are sb for the first row, 1 for middle rows and 1 - st for the
                    // last; when sy equals sy1, as in upscaling, the single row gets sb - st.
                    for (int cy = sy; cy <= sy1; cy++)
                    {
                        if (cy == sy1)
                        {
                            cy1 -= st;
                        }

                        // The row weights add up to about sHScale, so multiplying by hScale (and
                        // by wScale for columns) makes all weights sum to about 1 and keeps each
                        // channel within 0 to 255: above, (1 + 0.9998) x 0.5 is about 1.
                        float cyh = cy1 * hScale;
                        int yIdx = sIdx + sx;
                        float cx1 = sRight;
                        for (int cx = sx; cx <= sx1; cx++)
                        {
                            // Any index past the end of the source array is clamped to the last
                            // pixel.
                            if (yIdx >= sColor.Length)
                            {
                                yIdx = sColor.Length - 1;
                            }

                            // Columns use the same fractional rule as rows: sRight for the first
                            // column, sLeft subtracted on the last.
                            if (cx == sx1)
                            {
                                cx1 -= sLeft;
                            }

                            float cmWeight = cx1 * cyh * wScale;
                            av += sColor[yIdx].a * cmWeight;
                            rd += sColor[yIdx].r * cmWeight;
                            gr += sColor[yIdx].g * cmWeight;
                            bl += sColor[yIdx].b * cmWeight;
                            yIdx++;
                            // After the first column, and after the first row below, every covered
                            // pixel counts with full weight 1.
                            cx1 = 1;
                        }
                        sIdx += sW;
                        cy1 = 1;
                    }
                    // Channel sums are rounded and narrowed to bytes for the RGBA32 output.
                    dColor[xIdx].a = (byte)Mathf.RoundToInt(av);
                    dColor[xIdx].r = (byte)Mathf.RoundToInt(rd);
                    dColor[xIdx].g = (byte)Mathf.RoundToInt(gr);
                    dColor[xIdx].b = (byte)Mathf.RoundToInt(bl);
                    xIdx++;
                }
                dIdx += dW;
            }

            // The result is always RGBA32 whatever the source format; when apply is false its
            // pixels stay in CPU memory until the caller calls Apply.
            Texture2D destTex = new Texture2D(destW, destH, TextureFormat.RGBA32, mipmap);
            destTex.SetPixels32(dColor);
            if (apply)
                destTex.Apply(mipmap, makeNoLongerReadable);

            return destTex;
        }

        /// <summary>
        /// 缩放Texture2D到最接近的正方形的POT
        /// </summary>
        /// <param name="srcTex"></param>
        /// <param name="mipmap"></param>
        /// <param name="apply"></param>
        /// <param name="makeNoLongerReadable"></param>
        /// <returns></returns>
        public static Texture2D ScaleTexture2DToNearestSquarePOT(Texture2D srcTex, bool mipmap = false, bool apply = false, bool makeNoLongerReadable = false)
        {
            int srcW = srcTex.width;
            int srcH = srcTex.height;

            // Each side is rounded to the nearest power of two on a log2 scale: 600 has log2 of
            // about 9.23, giving 512, and 800 has about 9.64, giving 1024.
            int widthPOTValue = (int)Mathf.Pow(2, Mathf.RoundToInt(Mathf.Log(srcW, 2)));
            int heigthPOTValue = (int)Mathf.Pow(2, Mathf.RoundToInt(Mathf.Log(srcH, 2)));
            int minSizePOTValue = Mathf.Min(heigthPOTValue, widthPOTValue);
            int maxSizePOTValue = Mathf.Max(heigthPOTValue, widthPOTValue);
            int closestSquarePOT = maxSizePOTValue;
            int PixelsInTexture = srcW * srcH;

            // Tries each power of two from the smaller to the larger rounded side, doubling each
            // time, and keeps the square whose pixel count is closest to the source's; the <= lets
            // a tie go to the larger square.
            for (int POTSquare = minSizePOTValue; POTSquare <= maxSizePOTValue; POTSquare <<= 1)
            {
                int SquarePixels = POTSquare * POTSquare;
                int testPixelsInTexture = closestSquarePOT * closestSquarePOT;

                // For 600 x 800 (480000 pixels) the best starts at 1024 (diff 568576); 512 (diff
                // 217856) replaces it, and 1024 does not win back, so the result is 512 x 512.
                if (Mathf.Abs(SquarePixels - PixelsInTexture) <= Math.Abs(testPixelsInTexture - PixelsInTexture))
                {
                    closestSquarePOT = POTSquare;
                }
            }

            return ScaleTexture2D(srcTex, closestSquarePOT, closestSquarePOT, mipmap, apply, makeNoLongerReadable);
        }

        /// <summary>
        /// 裁剪Texture2D，去掉所有四周透明部分
        /// </summary>
        /// <param name="srcTex"></param>
        /// <param name="symmetric">原图是否对称。如果true，上下（左右）裁剪的一样多</param>
        /// <param name="mipmap"></param>
        /// <param name="apply"></param>
        /// <param name="makeNoLongerReadable"></param>
        /// <returns></returns>
        public static Texture2D TrimTexture2D(Texture2D srcTex, bool symmetric = true, bool mipmap = false, bool apply = false, bool makeNoLongerReadable = false)
        {
            int srcW = srcTex.width;
            int srcH = srcTex.height;

            // 搜索左右两侧的像素
            int left = 0;
            // right ends up counting transparent columns from the left edge and top from the right
            // edge; -1 means no opaque pixel found yet.
            int right = -1;
            int top = -1;
            // Each pass tests column left and its mirror srcW - left - 1, moving inward and
            // stopping before the middle.
            while ((left + 1) * 2 < srcW)
            {
                int y;
                for (y = 0; y < srcH; y++)
                {
                    // Alpha is scaled by 255 and truncated, so alpha below 1/255 counts as
                    // transparent.
                    if (right == -1 && (int)(srcTex.GetPixel(left, y).a * 255) != 0) // 某列左侧找到非透明像素,说明是这列是左边界
                    {
                        right = left;
                        if (symmetric || top != -1) break;
                    }

                    if (top == -1 && (int)(srcTex.GetPixel(srcW - left - 1, y).a * 255) != 0) // 某列右侧找到非透明像素,说明是这列是右边界
                    {
                        top = left;
                        break;
                    }
                }

                if (y != srcH)
                {
                    if (symmetric)
                    {
                        // One side is still -1 here, so the larger value is the current column;
                        // with symmetric trimming a 10-wide texture whose first opaque column is 2
                        // loses 2 columns on each side, leaving 6.
                        right = top = Mathf.Max(right, top);
                        break;
                    }
                    else if (right != -1 && top != -1)
                    {
                        break;
                    }
                }

                left++;
            }

            int bottom = 0;
            int top1 = -1;
            int bottom1 = -1;
            // Rows follow the same scheme: top1 counts transparent rows from y = 0, the bottom of
            // a Unity texture, and bottom1 from the top edge.
            while (bottom * 2 < srcH)
            {
                int x;
                for (x = 0; x < srcW; x++)
                {
                    if (top1 == -1 && (int)(srcTex.GetPixel(x, bottom).a * 255) != 0) // 某行底部找到非透明像素,说明是这行是底部
                    {
                        top1 = bottom;
                        if (symmetric || bottom1 != -1) break;
                    }

                    if (bottom1 == -1 && (int)(srcTex.GetPixel(x, srcH - bottom - 1).a * 255) != 0) // 某行顶部找到非透明像素,说明是这行是顶部
                    {
                        bottom1 = bottom;
                        break;
                    }
                }

                if (x != srcW)
                {
                    if (symmetric)
                    {
                        // As with columns, both trims become the current row so equal amounts are
                        // cut from top and bottom.
                        top1 = bottom1 = Mathf.Max(top1, bottom1);
                        break;
                    }
                    else if (top1 != -1 && bottom1 != -1)
                    {
                        break;
                    }
                }

                bottom++;
            }

            // A side still at -1 had no opaque pixel in the scanned half and is not trimmed; a
            // fully transparent texture is copied whole.
            right = Mathf.Max(right, 0);
            top = Mathf.Max(top, 0);
            top1 = Mathf.Max(top1, 0);
            bottom1 = Mathf.Max(bottom1, 0);
            int newSrcW = srcW - right - top;
            int newSrcH = srcH - top1 - bottom1;
            // Copies the block whose lower-left corner is the first kept column and row, sized to
            // what remains after both trims.
            Color[] destColors = srcTex.GetPixels(right, top1, newSrcW, newSrcH);
            Texture2D destTex = new Texture2D(newSrcW, newSrcH, TextureFormat.RGBA32, mipmap);
            destTex.SetPixels(destColors);
            if (apply)
                destTex.Apply(mipmap, makeNoLongerReadable);

            return destTex;
        }

        /// <summary>
        /// 设置Image的灰色
        /// </summary>
        /// <param name="imageObj"></param>
        /// <param name="isGray"></param>
        public static void SetImageGray(Image imageObj, bool isGray)
        {
            // An image whose material lacks _AdjustPercentage is left unchanged without any log.
            // Here 1 is set for grey and 0 for normal, on the image's own copy of the material, so
            // other images sharing it keep their look.
            if (imageObj != null && imageObj.material.HasProperty("_AdjustPercentage"))
            {
                // Each call gives the image a new Material built from whatever material it
                // currently has.
                imageObj.material = new Material(imageObj.material);
                if (isGray)
                {
                    imageObj.material.SetFloat("_AdjustPercentage", 1f);
                }
                else
                {
                    imageObj.material.SetFloat("_AdjustPercentage", 0f);
                }
            }
        }
    }
}
