/*
 * Loads images from disk or the web, scales them to fit a box without distortion, and steps
 * through the frames of an animated image. LoadImage treats a path whose second character is a
 * colon as local. It prefixes other paths that lack an http or https scheme with the ImagesWebUrl
 * app setting, and returns null on empty input or any failure. GifImage keeps one decoded image
 * plus a frame cursor and hands out clones.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;

namespace TwitterInAnApp
{
  public static class Images
  {
    public static Image ResizeImage(Image inImage, Size inSize)
    {
      int width = inImage.Width;
      int height = inImage.Height;

      float scaleFactor = 0.0f;
      float scaleWidth = 0.0f;
      float scaleHeight = 0.0f;

      scaleWidth = (float)inSize.Width / width;
      scaleHeight = (float)inSize.Height / height;

      // Takes the smaller ratio so both sides fit: a 200x100 image into 100x100 gives ratios 0.5
      // and 1.0, so 0.5 and a 100x50 result.
      if (scaleHeight < scaleWidth)
        scaleFactor = scaleHeight;
      else
        scaleFactor = scaleWidth;

      int newWidth = (int)(width * scaleFactor);
      int newHeight = (int)(height * scaleFactor);

      Bitmap newImage = new Bitmap(newWidth, newHeight);
      Graphics imageRenderer = Graphics.FromImage(newImage);
      imageRenderer.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      imageRenderer.DrawImage(inImage, 0, 0, newWidth, newHeight);

      imageRenderer.Dispose();

      return newImage;
    }

    public static Icon LoadIcon(string iconLocation)
    {
      return Icon.ExtractAssociatedIcon(iconLocation);
    }

    public static Image LoadImage(string imageLocation)
    {
      Image appImage = null;

      bool isLocal = false;

      if (!string.IsNullOrEmpty(imageLocation))
      {
        // A drive-letter path such as C:\pics\a.png has a colon as its second character.
        isLocal = (imageLocation.Substring(1, 1) == ":");

        //Validar la URL
        if (!isLocal)
        {
          // Valido si tiene el protocolo en la URL para ver cual agregar a la
          // hora de concatenar

          if (!imageLocation.ToLower().StartsWith("http://") && !imageLocation.ToLower().StartsWith("https://"))
          {
            //  No esta en la dirección

            string path = ConfigurationReader.ConfigurationReader.GetAppSetting("ImagesWebUrl");

            // A relative name like img/a.png becomes the setting value, a slash, then img/a.png.
            imageLocation = string.Format("{0}/{1}", path, imageLocation);
          }

          // Any download or decode error is swallowed and leaves appImage null.
          try
          {
            using (WebClient wc = new WebClient())
            {
              appImage = System.Drawing.Image.FromStream(new MemoryStream(wc.DownloadData(imageLocation)));
            }
          }
          catch (Exception e)
          {

          }
        }
        else
        {
          try
          {
            FileInfo imagesFile = new FileInfo(imageLocation);
            appImage = Image.FromFile(imagesFile.FullName);

          }
          catch (Exception e)
          {
          }
        }
      }

      return appImage;
    }

    public class GifImage
    {
      private Image gifImage;
      private FrameDimension dimension;
      private int frameCount;
      /// <summary>
      /// Starts at -1 so the first GetNextFrame call returns frame 0.
      /// </summary>
      private int currentFrame = -1;
      private bool reverse;
      private int step = 1;

      public GifImage(string path)
      {
        gifImage = Image.FromFile(path);
        dimension = new FrameDimension(gifImage.FrameDimensionsList[0]);
        frameCount = gifImage.GetFrameCount(dimension);
      }

      public bool ReverseAtEnd
      {
        // Whether the gif should play backwards when it reaches the end
        get
        {
          return reverse;
        }
        set
        {
          reverse = value;
        }
      }

      public Image GetNextFrame()
      {
        // With three frames and reverse on, calls return 0, 1, 2, 2, 1, 0, 0, 1, because stepping
        // past an end flips the step and lands back on the end frame; with reverse off they return
        // 0, 1, 2, 0, 1, 2.
        currentFrame += step;

        // If the end is reached, either loop or reverse
        if (currentFrame >= frameCount || currentFrame < 0)
        {
          if (reverse)
          {
            step *= -1;
            currentFrame += step;
          }
          else
          {
            currentFrame = 0;
          }
        }

        return GetFrame(currentFrame);
      }

      public Image GetFrame(int index)
      {
        // Selecting a frame changes the shared image, so the clone captures that frame and each
        // caller owns its copy.
        gifImage.SelectActiveFrame(dimension, index);
        return (Image)gifImage.Clone();
      }
    }
  }
}
