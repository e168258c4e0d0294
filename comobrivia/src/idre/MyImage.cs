/*
 * Holds an image in one of two forms, a System.Drawing Image or a PdfImage. Every setter stores
 * one form and clears the other, so IsEmpty, width and height can read whichever one is set.
 * Images can be supplied as objects, byte arrays or a file path, and the PdfImage form comes from
 * PdfDocument.AddImage.
 */
using System;
using System.IO;
using System.Drawing;
using com.obrivia.idre.pdf;
using com.obrivia.idre.pdf.images;

namespace com.obrivia.idre
{
[Serializable]
public sealed class MyImage
{
    private Image Image1;
    private PdfImage Image2;

    public MyImage()
    {
    }

    public void Empty()
    {
        Image1 = null;
        Image2 = null;
    }

    //istanza vuota ?
    public bool IsEmpty()
    {
        return (Image1 == null && Image2 == null);
    }

    public void set_Image(Image Img) //Applet
    {
        Image1 = Img;
        Image2 = null;
    }

    public void set_Image(PdfImage Img) //Servlet
    {
        Image1 = null;
        Image2 = Img;
    }

    /// <summary>
    /// The argument must really be a PdfImage, or the cast throws InvalidCastException.
    /// </summary>
    public void set_ServletImage(Object Image)
    {
        Image2 = (PdfImage)Image;
        Image1 = null;
    }

    public void set_AppletImage(Object Image)
    {
        Image1 = (Image)Image;
        Image2 = null;
    }

    public PdfImage ServletImage()
    {
        return Image2;
    }

    /// <summary>
    /// If AddImage throws, the error is logged and both fields keep their previous values.
    /// </summary>
    public void set_ServletImage(System.Byte[] buf)
    {
        try 
        {
            Image2 = PdfDocument.AddImage(buf, buf.Length);
            Image1 = null;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("[MyImage::set_ServletImage] Exception: " + e.Message);
            Console.Error.Flush();
        }

    }

    public Image AppletImage()
    {
        return Image1;
    }

    public void set_AppletImage(System.Byte[] buf)
    {
        MemoryStream MemoryStream = new MemoryStream(buf);
        Image1 = Image.FromStream(MemoryStream);
        Image2 = null;
    }

    /// <summary>
    /// Checks the Image form first and returns 0 when the object is empty.
    /// </summary>
    public float width()
    {
        if (Image1 != null)
            return Image1.Width;
        else if (Image2 != null)
            return Image2.Width;
        else
            return 0.0f;
    }

    public float height()
    {
        if (Image1 != null)
            return Image1.Height;
        else if (Image2 != null)
            return Image2.Height;
        else
            return 0.0f;
    }

    /// <summary>
    /// Reads the whole file and adds it through PdfDocument.AddImage. If AddImage returns null,
    /// that is logged and null is returned with the Image form already cleared. Any exception is
    /// logged and returns null without clearing either form.
    /// </summary>
    public PdfImage LoadServletImage(String ImgPath)
    {
        try
        {
            FileStream FileInputStream = new FileStream(ImgPath, FileMode.Open, FileAccess.Read);
            BufferedStream BufferedInputStream = new BufferedStream(FileInputStream);
            Int32 FileLength = (int)FileInputStream.Length;
            System.Byte[] FileContent = new System.Byte[FileLength];
            BufferedInputStream.Read(FileContent, 0, FileContent.Length);
            BufferedInputStream.Close();
            Image2 = PdfDocument.AddImage(FileContent, FileContent.Length);
            if (Image2 == null)
            {
                Console.Error.WriteLine("[MyImage::LoadServletImage] Image " + ImgPath + " not loaded");
                Console.Error.Flush();
            }
            Image1 = null;
            return Image2;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("[MyImage::LoadServletImage] Image " + ImgPath + " Exception: " + e.Message);
            Console.Error.Flush();
            return null;
        }
    }
}
}
