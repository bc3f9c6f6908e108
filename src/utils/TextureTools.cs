/*
 * Rescales a texture to a target size by bilinear sampling of its pixel array, in two modes.
 * ResampleAndCrop fills the whole target and trims the overflow equally from both sides of the
 * longer axis. ResampleAndLetterbox fits the whole source inside the target and paints the
 * leftover bands with a background color. Both read the source with GetPixels32, so the source
 * must be readable, and both return a new texture whose mipmaps are rebuilt by Apply(true).
 */
using Mapbox.Utils;
using System;
using static System.Math;
using UnityEngine;

namespace chat.utils {
    public static class TextureTools {
        public static Texture2D ResampleAndCrop(
            this Texture2D source,
            int targetWidth,
            int targetHeight) {
            int sourceWidth = source.width;
            int sourceHeight = source.height;
            float sourceAspect = (float)sourceWidth / sourceHeight;
            float targetAspect = (float)targetWidth / targetHeight;
            int xOffset = 0;
            int yOffset = 0;
            float factor = 1;
    
            // A source wider than the target is scaled to the target height and cropped left and
            // right. For 400×200 into 100×100 this gives factor 0.5 and xOffset (400 − 200) × 0.5
            // = 100, so target columns 0–99 sample source columns 100–298.
            if (sourceAspect > targetAspect) {
               factor = (float) targetHeight / sourceHeight;
               xOffset = (int)((sourceWidth - sourceHeight * targetAspect) * 0.5f);
            } else {
               factor = (float) targetWidth / sourceWidth;
               yOffset = (int)((sourceHeight - sourceWidth / targetAspect) * 0.5f);
            }
            
            Color32[] c = source.GetPixels32();
            Color32[] scaled = new Color32[targetWidth * targetHeight];
            for(int y = 0; y < targetHeight; y++) {
                // Maps the target row back into source space. The fractional part becomes the
                // vertical blend weight, and rows past the last are clamped to it.
                float tempYf = (y / factor) + yOffset;
                int tempY = (int) tempYf;
                if (tempY >= sourceHeight) {
                    tempY = sourceHeight - 1;
                    tempYf = tempY; 
                }
                // The next row is clamped too, so the last row blends with itself instead of
                // reading past the array.
                int tempYp1 = tempY + 1;
                if (tempYp1 >= sourceHeight) {
                    tempYp1 = sourceHeight - 1;
                }
                float tempYLerp = tempYf - tempY;
                // Multiplied by the width so that adding a column gives the flat index into the
                // row-major pixel array.
                tempY *= sourceWidth;
                tempYp1 *= sourceWidth;

                for (int x = 0; x < targetWidth; x++) {
                
                    float tempXf = (x / factor) + xOffset;
                    int tempX = (int) tempXf;                 
                    if (tempX >= sourceWidth) {
                        tempX = sourceWidth - 1;
                        tempXf = tempX;
                    }                
                    int tempXp1 = tempX + 1;
                    if (tempXp1 >= sourceWidth) {
                        tempXp1 = sourceWidth - 1;
                    }
                    float tempXLerp = tempXf - tempX;                                    

                    // ctr and cbr come from the next row and cbl from the next column. This
                    // matches the weights below: tempXLerp weighs the next column and tempYLerp
                    // the next row.
                    Color32
                    ctl = c[tempX + tempY],
                    ctr = c[tempX + tempYp1],
                    cbl = c[tempXp1 + tempY],
                    cbr = c[tempXp1 + tempYp1];

                    // The four weights sum to 1, so each channel stays within 0–255 before the
                    // byte cast truncates it.
                    float 
                    interp00 = (1 - tempXLerp) * (1 - tempYLerp),
                    interp01 = (1 - tempXLerp) * tempYLerp,
                    interp10 =  tempXLerp * (1 - tempYLerp),
                    interp11 =  tempXLerp * tempYLerp,
                         
                    r = ctl.r * interp00 + ctr.r * interp01 + cbl.r * interp10 + cbr.r * interp11,
                    g = ctl.g * interp00 + ctr.g * interp01 + cbl.g * interp10 + cbr.g * interp11,
                    b = ctl.b * interp00 + ctr.b * interp01 + cbl.b * interp10 + cbr.b * interp11,
                    a = ctl.a * interp00 + ctr.a * interp01 + cbl.a * interp10 + cbr.a * interp11;

                    int index = x + y * targetWidth;
                    scaled[index].r = (byte) r;
                    scaled[index].g = (byte) g;
                    scaled[index].b = (byte) b;
                    scaled[index].a = (byte) a;
                }
            }
            // SetPixels32 receives exactly targetWidth × targetHeight entries, the size scaled was
            // allocated with.
            var result = new Texture2D(targetWidth, targetHeight);
            result.SetPixels32(scaled);
            result.Apply(true);
            return result;     
        }

        public static Texture2D ResampleAndLetterbox(
            this Texture2D source,
            int targetWidth,
            int targetHeight,
            Color aBackground)
        {
            int sourceWidth = source.width;
            int sourceHeight = source.height;
            float sourceAspect = (float)sourceWidth / sourceHeight;
            float targetAspect = (float)targetWidth / targetHeight;
            float xOffset = 0;
            float yOffset = 0;
            float factor = 1;

            // A wider source is scaled to the target width, and yOffset turns negative to pad
            // above and below. For 400×200 into 100×100 this gives factor 0.25 and yOffset (200 −
            // 400) × 0.5 = −100, so row y samples 4y − 100. Rows 0–24 and 75–99 fall outside and
            // get the background; rows 25–74 show the image.
            if (sourceAspect > targetAspect) {
               factor = (float)targetWidth / sourceWidth;
               yOffset = (sourceHeight - sourceWidth / targetAspect) * 0.5f;
            } else {
               factor = (float)targetHeight / sourceHeight;
               xOffset = (sourceWidth - sourceHeight * targetAspect) * 0.5f;
            }

            Color32[] c = source.GetPixels32();
            Color32[] scaled = new Color32[targetWidth * targetHeight];
            // Converted once so every background pixel is a direct Color32 copy.
            Color32 clr = (Color32) aBackground;

            for (int y = 0; y < targetHeight; y++) {

                float tempYf = (y / factor) + yOffset;
                // Floored, so positions between -1 and 0 fall in the background band.
                int tempY = (int) Floor(tempYf);

                // Check if resized pixel is inside of old image
                if (tempY >= sourceHeight || tempY < 0) {
                // If at the border of the old image, draw the color
                   int index = y * targetWidth;
                   // A row that misses the source is painted entirely with the background,
                   // skipping per-column sampling.
                   for (int x = 0; x < targetWidth; x++) {
                     scaled[index + x] = clr;
                   }
                } // If inside of the old image
                else {
                   // Only the following row needs clamping here, since rows below zero were
                   // already sent to the background.
                   int tempYp1 = tempY + 1;
                   float tempYLerp = tempYf - tempY;
                   if (tempYp1 >= sourceHeight) {
                      tempYp1 = sourceHeight - 1;
                   }
                   tempY *= sourceWidth;
                   tempYp1 *= sourceWidth;

                   for (int x = 0; x < targetWidth; x++) {
                      int index = x + y * targetWidth;
                      // Columns use the same mapping. When the source is relatively taller,
                      // xOffset is negative and columns outside the image get the background one
                      // by one.
                      float tempXf = (x / factor) + xOffset;
                      int tempX = (int) Floor(tempXf);
                    
                      if (tempX >= sourceWidth || tempX < 0) {
                         scaled[index] = clr;
                      }
                      else {
                         int tempXp1 = tempX + 1;
                         if (tempXp1 >= sourceWidth) {
                            tempXp1 = sourceWidth - 1;
                         }
                         float tempXLerp = tempXf - tempX;                                    

                         Color32
                            ctl = c[tempX + tempY],
                            ctr = c[tempX + tempYp1],
                            cbl = c[tempXp1 + tempY],
                            cbr = c[tempXp1 + tempYp1];

                         float 
                            interp00 = (1 - tempXLerp) * (1 - tempYLerp),
                            interp01 = (1 - tempXLerp) * tempYLerp,
                            interp10 =  tempXLerp * (1 - tempYLerp),
                            interp11 =  tempXLerp * tempYLerp,
                     
                            r = ctl.r * interp00 + ctr.r * interp01 + cbl.r * interp10 + cbr.r * interp11,
                            g = ctl.g * interp00 + ctr.g * interp01 + cbl.g * interp10 + cbr.g * interp11,
                            b = ctl.b * interp00 + ctr.b * interp01 + cbl.b * interp10 + cbr.b * interp11,
                            a = ctl.a * interp00 + ctr.a * interp01 + cbl.a * interp10 + cbr.a * interp11;

                         scaled[index].r = (byte) r;
                         scaled[index].g = (byte) g;
                         scaled[index].b = (byte) b;
                         scaled[index].a = (byte) a;
                      }
                   }
                }
            }
            var result = new Texture2D(targetWidth, targetHeight);
            result.SetPixels32(scaled);
            result.Apply(true);
            return result;
        }
    }
}
