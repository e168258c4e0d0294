/*
 * Renders the browser-facing output of the web entry point. It reads the User-Agent header once to
 * detect the browser and caches the result. It streams the desktop HTML template with its ## code
 * words filled in. It builds the image-preload page as inline data URIs, as plain image URLs, or
 * as a multipart MHTML bundle for old Internet Explorer. Images queued through AddToPreload
 * collect in PrelImgs, where a leading '-' marks a background image; RenderAllImages copies that
 * list, adds theme images and splits the entries on that prefix. File download, sound events,
 * client commands and small accessors pass values to fields and helpers of the same partial class.
 */
namespace com.obrivia.ids
{
using System;
using System.Collections;
using System.Text;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using System.Web;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;

public partial class WebEntryPoint : IWebEntryPoint
{
	/// <summary>
	/// Values 1 to 8 match the positions in BrowserInfo's search table, whose loop index plus one
	/// is stored as the type, so that table's order and these numbers must change together; 0 means
	/// no entry matched.
	/// </summary>
	public const int BROWSER_OTHER    = 0;
	public const int BROWSER_IE       = 1;
	public const int BROWSER_CHROME   = 2;
	public const int BROWSER_SAFARI   = 3;
	public const int BROWSER_FIREFOX  = 4;
	public const int BROWSER_IPHONE   = 5;
	public const int BROWSER_IPAD     = 6;
	public const int BROWSER_ANDROID  = 7;
    /// <summary>
    /// Set explicitly when the seventh table entry, 'Android', matches and the agent also contains
    /// 'Mobile'.
    /// </summary>
    public const int BROWSER_ANDF     = 8;
    /// <summary>
    /// Set for Internet Explorer agents that contain ' ARM', both in the MSIE branch and in the
    /// Trident fallback.
    /// </summary>
    public const int BROWSER_IARM     = 9;
    /// <summary>
    /// Chosen over BROWSER_EDGE when an Edge agent also names Windows Phone, or when a Trident
    /// agent with ' ARM' contains 'Phone '.
    /// </summary>
    public const int BROWSER_EDGEPHONE = 10;
    public const int BROWSER_EDGE      = 11;
    // Named by the checks of SupportsHTML5Upload and IsSmartPhone; BrowserInfo reports no agent as
    // these yet (Opera's agent is found as Chrome).
    public const int BROWSER_OPERA     = 12;
    public const int BROWSER_IWATCH    = 13;

   /// <summary>
   /// Builds the preload list and writes one of two outputs. With flDesktop true it streams
   /// Desktop_sm.htm and lists the '-' entries as hidden img tags. It then either points a hidden
   /// iframe at the image request or, when images are not cached, calls itself with false so the
   /// image div lands in the same response. With flDesktop false it writes only the image page for
   /// entries without '-', applying caching headers, an ETag and a 304 check.
   /// </summary>
   public void RenderAllImages(bool flDesktop)
   {
      // Works on a copy, so the theme and mode images added below never accumulate in PrelImgs
      // across calls.
      ArrayList PrefixImgs = new ArrayList();
      PrefixImgs.AddRange(PrelImgs.GetRange(0, PrelImgs.Count));

      // Mobile layouts get their own list, and Ionic ones get only the app icon. Bootstrap
      // desktops get nothing beyond PrelImgs, since neither branch runs for them.
      if (IsMobile())
      {
         if (IsIonic())
         {
            PrefixImgs.Add("-images/appiconm.png");
         }
         else
         {
            PrefixImgs.Add("-images/detail.png");
            PrefixImgs.Add("-images/detailw.png");
         
            PrefixImgs.Add("-images/soter.gif");
            PrefixImgs.Add("-images/sotwa.gif");

            PrefixImgs.Add("-images/ajload.gif");

            PrefixImgs.Add("images/cancel.png");
            PrefixImgs.Add("images/delete.png");
            PrefixImgs.Add("images/lock.png");
            PrefixImgs.Add("images/mno.png");
            PrefixImgs.Add("images/myes.png");
            PrefixImgs.Add("images/new.png");
            PrefixImgs.Add("images/refresh.png");
            PrefixImgs.Add("images/search.png");
            PrefixImgs.Add("images/sortdn.png");
            PrefixImgs.Add("images/sortno.png");
            PrefixImgs.Add("images/sortup.png");
            PrefixImgs.Add("images/update.png");

            PrefixImgs.Add("-images/appiconm.png");
            PrefixImgs.Add("images/attach.png");
            PrefixImgs.Add("images/blob.gif");
            PrefixImgs.Add("-images/chk0.png");
            PrefixImgs.Add("-images/chk1.png");
            PrefixImgs.Add("images/info_16.png");
            PrefixImgs.Add("images/info_24.png");
            PrefixImgs.Add("images/mulsel.png");
            // Theme names are compared ignoring case, so 'Mobile' or 'MOBILE' also adds these two
            // images.
            if (String.Compare(ParamsObj().Theme, "mobile", true) == 0)
            {
               PrefixImgs.Add("-images/noform.png");
               PrefixImgs.Add("-images/notback.jpg");
            }
            PrefixImgs.Add("images/stop_16.png");
            PrefixImgs.Add("images/stop_24.png");
            PrefixImgs.Add("-images/tabsel.png");
            PrefixImgs.Add("-images/tabunsel.png");
            PrefixImgs.Add("images/warn_16.png");
            PrefixImgs.Add("images/warn_24.png");

            // The mobile7 and quadro additions exclude each other; other mobile themes get
            // neither.
            if (String.Compare(ParamsObj().Theme, "mobile7", true) == 0)
            {
               PrefixImgs.Add("images/cancel-i.png");
               PrefixImgs.Add("images/delete-i.png");
               PrefixImgs.Add("images/lock-i.png");
               PrefixImgs.Add("images/mno-i.png");
               PrefixImgs.Add("images/myes-i.png");
               PrefixImgs.Add("images/new-i.png");
               PrefixImgs.Add("images/refresh-i.png");
               PrefixImgs.Add("images/update-i.png");

               PrefixImgs.Add("images/attach-i.png");
               PrefixImgs.Add("images/mulsel-i.png");
               PrefixImgs.Add("-images/tabsel-i.png");
               PrefixImgs.Add("-images/tabunsel-i.png");

               PrefixImgs.Add("images/appiconie.png");
            }
            else if (String.Compare(ParamsObj().Theme, "quadro", true) == 0)
            {
               PrefixImgs.Add("-images/appicons.png");
               PrefixImgs.Add("-images/backbtn.png");
            }
         }
      }
      else if (!IsBootstrap())
      {
         // The large set of frame and caption backgrounds is skipped only for the zen theme; the
         // images after this block are added for every non-Bootstrap desktop theme.
         if (String.Compare(ParamsObj().Theme, "zen", true) != 0)
         {
            PrefixImgs.Add("-images/applhdr.gif");
            PrefixImgs.Add("-images/cmdslev1bg.gif");
            PrefixImgs.Add("-images/cmdslev1bg_hl.gif");
            PrefixImgs.Add("-images/flitembg.gif");
            PrefixImgs.Add("-images/flselitembg.gif");
            PrefixImgs.Add("-images/msgbg.gif");
            PrefixImgs.Add("-images/frmcaptionbg.gif");
            PrefixImgs.Add("-images/btnhover.gif");
            PrefixImgs.Add("-images/btnhover_sm.gif");
            PrefixImgs.Add("-images/btndown.gif");
            PrefixImgs.Add("-images/btndown_sm.gif");
            PrefixImgs.Add("-images/btn_bk.gif");
            PrefixImgs.Add("-images/pancapbg.gif");
            PrefixImgs.Add("-images/prgbarbg.gif");
            PrefixImgs.Add("-images/prgbarfx.gif");
            PrefixImgs.Add("-images/wbottom.gif");
            PrefixImgs.Add("-images/wright.gif");
            PrefixImgs.Add("-images/wleft.gif");
            PrefixImgs.Add("-images/wtop.gif");
            PrefixImgs.Add("-images/tabbg.gif");
            PrefixImgs.Add("-images/wbl.gif");
            PrefixImgs.Add("-images/wbr.gif");
            PrefixImgs.Add("-images/wtl.gif");
            PrefixImgs.Add("-images/wtr.gif");
            PrefixImgs.Add("-images/clall-bg.gif");
            PrefixImgs.Add("-images/noflrd3.gif");
            PrefixImgs.Add("-images/captionbg17.gif");
            PrefixImgs.Add("-images/captionmodbg.gif");
            PrefixImgs.Add("-images/dlgbgl.gif");
            PrefixImgs.Add("-images/selflrd3.gif");
         }

         PrefixImgs.Add("-images/captionbg.gif");
         PrefixImgs.Add("-images/scrdx.gif");
         PrefixImgs.Add("-images/scrsx.gif");
         PrefixImgs.Add("-images/btn.gif");
         PrefixImgs.Add("-images/btn_sm.gif");

         PrefixImgs.Add("-images/soter.gif");
         PrefixImgs.Add("-images/sotwa.gif");
         PrefixImgs.Add("-images/scrdn.gif");
         PrefixImgs.Add("-images/scrup.gif");
         PrefixImgs.Add("-images/t.gif");
         PrefixImgs.Add("-images/blob.gif");
         PrefixImgs.Add("-images/find_sm.gif");
         PrefixImgs.Add("-images/cancel_sm.gif");
         PrefixImgs.Add("-images/lock_sm.gif");
         PrefixImgs.Add("-images/update_sm.gif");
         PrefixImgs.Add("-images/myes_sm.gif");
         PrefixImgs.Add("-images/unlk_sm.gif");

         PrefixImgs.Add("-images/tooltip_error.gif");
         PrefixImgs.Add("-images/tooltip_info.gif");
         PrefixImgs.Add("-images/tooltip_warning.gif");

         // Only menu type 4 adds these two images.
         if (MenuType == 4)
         {
            PrefixImgs.Add("-images/start.gif");
            PrefixImgs.Add("-images/tbfl.gif");
         }

         // From here on the entries have no '-' prefix, so the image page embeds them; the '-'
         // entries above only go into the hidden background div of the desktop page.
         PrefixImgs.Add("images/empty.gif");
         PrefixImgs.Add("images/ajload.gif");
         PrefixImgs.Add("images/help.gif");
         PrefixImgs.Add("images/menusep.gif");
         PrefixImgs.Add("images/sfmenu.gif");
         PrefixImgs.Add("images/nofl.gif");
         PrefixImgs.Add("images/trfl.gif");
         PrefixImgs.Add("images/clall.gif");
         PrefixImgs.Add("images/sfcap.gif");
         PrefixImgs.Add("images/closef.gif");
         PrefixImgs.Add("images/hidemenu.gif");
         PrefixImgs.Add("images/showmenu.gif");
         PrefixImgs.Add("images/errpg.gif");
         PrefixImgs.Add("images/errbk.gif");
         PrefixImgs.Add("images/flitembg_hl.gif");

         PrefixImgs.Add("images/openedslev1.gif");
         PrefixImgs.Add("images/closedslev1.gif");
         PrefixImgs.Add("images/openedslev2.gif");
         PrefixImgs.Add("images/closedslev2.gif");
         PrefixImgs.Add("images/openedslev3.gif");
         PrefixImgs.Add("images/closedslev3.gif");
      
         PrefixImgs.Add("images/cmdmlev2.gif");
         PrefixImgs.Add("images/cmdmlev3.gif");
         PrefixImgs.Add("images/cmdmlev4.gif");
         PrefixImgs.Add("images/cmdmlev2end.gif");
         PrefixImgs.Add("images/cmdmlev3end.gif");
         PrefixImgs.Add("images/cmdmlev4end.gif");

         PrefixImgs.Add("images/dlg_warn.gif");
         PrefixImgs.Add("images/dlg_ask.gif");
         PrefixImgs.Add("images/dlg_input.gif");
         PrefixImgs.Add("images/opened.gif");
         PrefixImgs.Add("images/closed.gif");
         PrefixImgs.Add("images/phr.gif");
         PrefixImgs.Add("images/closex.gif");

         PrefixImgs.Add("images/mno.gif");
         PrefixImgs.Add("images/myes.gif");
         PrefixImgs.Add("images/refresh.gif");
         PrefixImgs.Add("images/refresh_sm.gif");
         PrefixImgs.Add("images/bottom.gif");
         PrefixImgs.Add("images/bottom_sm.gif");
         PrefixImgs.Add("images/top.gif");
         PrefixImgs.Add("images/top_sm.gif");
         PrefixImgs.Add("images/next.gif");
         PrefixImgs.Add("images/next_sm.gif");
         PrefixImgs.Add("images/prev.gif");
         PrefixImgs.Add("images/prev_sm.gif");
         PrefixImgs.Add("images/sortno.gif");
         PrefixImgs.Add("images/sortdn.gif");
         PrefixImgs.Add("images/sortup.gif");
         PrefixImgs.Add("images/cancel.gif");
         PrefixImgs.Add("images/cancel_sm.gif");
         PrefixImgs.Add("images/delete.gif");
         PrefixImgs.Add("images/delete_sm.gif");
         PrefixImgs.Add("images/delbl.gif");
         PrefixImgs.Add("images/dupl.gif");
         PrefixImgs.Add("images/dupl_sm.gif");
         PrefixImgs.Add("images/find.gif");
         PrefixImgs.Add("images/find_sm.gif");
         PrefixImgs.Add("images/find_sprite.gif");
         PrefixImgs.Add("images/list.gif");
         PrefixImgs.Add("images/list_sm.gif");
         PrefixImgs.Add("images/listf.gif");
         PrefixImgs.Add("images/listf_sm.gif");
         PrefixImgs.Add("images/new.gif");
         PrefixImgs.Add("images/new_sm.gif");
         PrefixImgs.Add("images/search.gif");
         PrefixImgs.Add("images/search_sm.gif");
         PrefixImgs.Add("images/update.gif");
         PrefixImgs.Add("images/update_sm.gif");
         PrefixImgs.Add("images/pgleft.gif");
         PrefixImgs.Add("images/pgright.gif");
         PrefixImgs.Add("images/upload.gif");
         PrefixImgs.Add("images/upload_sprite.gif");
         PrefixImgs.Add("images/zoom.gif");
         PrefixImgs.Add("images/tnf.gif");
         PrefixImgs.Add("images/tpf.gif");
         PrefixImgs.Add("images/tmf.gif");
         PrefixImgs.Add("images/tml.gif");
         PrefixImgs.Add("images/tnl.gif");
         PrefixImgs.Add("images/tpl.gif");
         PrefixImgs.Add("images/tp.gif");
         PrefixImgs.Add("images/tn.gif");
         PrefixImgs.Add("images/tm.gif");
         PrefixImgs.Add("images/tmfl.gif");
         PrefixImgs.Add("images/nn.gif");
         PrefixImgs.Add("images/rs.gif");
         PrefixImgs.Add("images/rsm.gif");
         PrefixImgs.Add("images/rse.gif");
         PrefixImgs.Add("images/print.gif");
         PrefixImgs.Add("images/print_sm.gif");
         PrefixImgs.Add("images/csv.gif");
         PrefixImgs.Add("images/csv_sm.gif");
         PrefixImgs.Add("images/clip.gif");
         PrefixImgs.Add("images/clip_sm.gif");
         PrefixImgs.Add("images/error.gif");
         PrefixImgs.Add("images/expand.gif");
         PrefixImgs.Add("images/expand_sm.gif");
         PrefixImgs.Add("images/collapse.gif");
         PrefixImgs.Add("images/collapse_sm.gif");
         PrefixImgs.Add("images/unlk.gif");
         PrefixImgs.Add("images/unlk_sm.gif");
         PrefixImgs.Add("images/lock.gif");
         PrefixImgs.Add("images/lock_sm.gif");
         PrefixImgs.Add("images/qbef.gif");
         PrefixImgs.Add("images/mstop.gif");
         PrefixImgs.Add("images/mstop_sm.gif");
         PrefixImgs.Add("images/mwarn.gif");
         PrefixImgs.Add("images/mwarn_sm.gif");
         PrefixImgs.Add("images/minfo.gif");
         PrefixImgs.Add("images/minfo_sm.gif");
         PrefixImgs.Add("images/bug.gif");
         PrefixImgs.Add("images/dtthelp.gif");
         PrefixImgs.Add("images/prgbar.gif");
         PrefixImgs.Add("images/prgbar1.gif");
         PrefixImgs.Add("images/prgbar2.gif");
         PrefixImgs.Add("images/aeco.gif");
         PrefixImgs.Add("images/adco.gif");
         PrefixImgs.Add("images/aelo.gif");
         PrefixImgs.Add("images/adlo.gif");
         PrefixImgs.Add("images/aeda.gif");
         PrefixImgs.Add("images/adda.gif");
         PrefixImgs.Add("images/inde.gif");
         PrefixImgs.Add("images/pansel.gif");
         PrefixImgs.Add("images/pansel0.gif");
         PrefixImgs.Add("images/pansel1.gif");
         PrefixImgs.Add("images/ppl.gif");
         PrefixImgs.Add("images/ppr.gif");
         PrefixImgs.Add("images/fmax.gif");
         PrefixImgs.Add("images/fmin.gif");
         PrefixImgs.Add("images/fnor.gif");
         PrefixImgs.Add("images/sep.gif");
         PrefixImgs.Add("images/trnload.gif");
         PrefixImgs.Add("images/tsubmit.gif");
         PrefixImgs.Add("images/grxp.gif");
         PrefixImgs.Add("images/grcl.gif");
         PrefixImgs.Add("images/grpdis.gif");
         PrefixImgs.Add("images/grpdis_sm.gif");
         PrefixImgs.Add("images/grpen.gif");
         PrefixImgs.Add("images/grpen_sm.gif");
      }

      // Image caching applies only to browsers classed as other, or as Internet Explorer with
      // IEVer below 800. Every other browser gets the images as base64 data URIs inside the page,
      // so no separate image request is made.
      bool CacheImages = (BrowserClass == BROWSER_OTHER || BrowserClass == BROWSER_IE) && (IEVer < 800);

      if (flDesktop)
      {
         StreamFile(RealPath + "/Desktop_sm.htm");
         // The hidden div is placed far off screen, so the background images are requested by the
         // browser without being shown.
         WriteStr("  <div id=\"BckImgList\" style=\"position:absolute;top:9999px;visibility:hidden\">\n");

         for (int i = 0; i < PrefixImgs.Count; i++)
         {
            string ImgPath = (String)PrefixImgs[i];

            // Only '-' entries go here, with the prefix stripped to give the real relative path;
            // the length check keeps empty strings from being indexed.
            if (ImgPath.Length != 0 && ImgPath[0] == '-')
            {
               WriteStr("    <img src=\"" + ImgPath.Substring(1) + "\">\n");
            }
         }

         WriteStr("  </div>\n");

         if (CacheImages)
         {
           // The iframe loads the image page as its own request, which can be cached apart from
           // this uncacheable desktop page. The closing body and html tags are written here
           // because that separate page does not close this document.
           WriteStr("  <iframe id=\"ImgFrm\" src=\"?WCI=RD3&WCE=IMG\" style=\"position:absolute;top:9999px;visibility:hidden\">\n");
           WriteStr("    <p>Your browser does not support iframes.</p>\n");
           WriteStr("  </iframe>\n");

           WriteStr("  </body>\n");
         
           WriteStr("</html>");
         }
         else
         {
            // Without caching, the image div with its data URIs is appended to this same response,
            // and the recursive call also writes the closing body and html tags after the
            // template.
            RenderAllImages(false);
         }
         // The desktop page must be fetched fresh on every request, unlike the image page, which
         // may be publicly cached for a short time.
         Response.Cache.SetCacheability(HttpCacheability.NoCache);
         Response.Cache.SetNoServerCaching();
      }
      else
      {
         if (CacheImages)
         {
            // 
            // images cached in browser for 15 seconds
            //

            Response.Cache.SetCacheability(HttpCacheability.Public);
            Response.Cache.SetExpires(DateTime.Now.AddSeconds(15));
            // Server output caching stays off, so each request rebuilds the page and reruns the
            // ETag check below.
            Response.Cache.SetNoServerCaching(); 
         }

         // Absolute URLs are built from the request scheme and Host header, so the img tags and
         // MHTML locations point back at this server.
         string BaseDir = (Request.IsSecureConnection ? "https://" : "http://");
         BaseDir += Request.Params["HTTP_HOST"];
         System.Text.StringBuilder sbImages = new System.Text.StringBuilder();

         //
         // CacheImages == true : pages with cache images -> use plain HTML
         // CacheImages == false : pages without cache images -> use URL encoded images
         //

         if (CacheImages)
         {
            // Only the cached page is a standalone document; the data-URI version is a fragment
            // appended to the desktop page, so it gets no doctype or opening tags.
            sbImages.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">\n");
            sbImages.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\">\n");
            sbImages.Append("<body>\n");
         }

         sbImages.Append("  <div id=\"ImgList\" style=\"position:absolute;top:9999px;visibility:hidden\">\n");

         for (int i = 0; i < PrefixImgs.Count; i++)
         {
            string ImgPath = (String)PrefixImgs[i];

            // The file-existence check drops list entries whose files are missing, so such an
            // entry yields no img tag at all.
            if (ImgPath.Length != 0 && ImgPath[0] != '-')
            {
               string RealFilePath = RealPath + "/" + ImgPath;
               FileInfo ServerFile = new FileInfo(RealFilePath);

               if (ServerFile.Exists)
               {
                  if (CacheImages)
                  {
                     // The img id keeps the raw relative path. The src is URL-encoded and then has
                     // its encoded slashes turned back into '/', so 'images/a b.gif' becomes
                     // 'images/a+b.gif' under the application path.
                     sbImages.Append("<img id=\"" + ImgPath + "\" src=\"" + BaseDir + Request.ApplicationPath + "/" + HttpUtility.UrlEncode(ImgPath).Replace("%2f", "/") + "\">\n");
                  }
                  else
                  {
                     // The data URI is labelled image/gif whatever the file type, including the
                     // png entries of the mobile list.
                     sbImages.Append("    <img id=\"" + ImgPath + "\" src=\"data:image/gif;base64,");

                     //
                     // The byte[] file buffer is populated with a FileStream object
                     // to the file located on the server
                     //

                     FileStream fs = new FileStream(RealFilePath, FileMode.Open, FileAccess.Read);
                     // The whole file is read into a buffer sized from the stream length and then
                     // base64-encoded in one piece.
                     byte[] fileBuffer = new byte[fs.Length];
                     fs.Read(fileBuffer, 0, (int)fs.Length);

                     fs.Close();
                     sbImages.Append(Convert.ToBase64String(fileBuffer));
                     sbImages.Append("\">\n");
                  }
               }
            }
         }

         sbImages.Append("  </div>\n");
         // These closing tags are appended in both modes: in cache mode they close the document
         // opened above, otherwise they close the desktop page into which this fragment is
         // written.
         sbImages.Append("  </body>\n</html>");

         System.Text.StringBuilder sbBody = new System.Text.StringBuilder();

         // Over HTTPS the plain HTML page is sent even when caching is on; only cache requests
         // over plain HTTP get the MHTML bundle.
         if (CacheImages && !Request.IsSecureConnection)
         {
             // Each delimiter line is the boundary preceded by two dashes, and the final one also
             // ends with two dashes, as MIME multipart syntax requires.
             const string boundary                     = "----=_NextPart_000_0000_01C9A727.206DA6F0";
             const string boundarydelimiter            = "------=_NextPart_000_0000_01C9A727.206DA6F0\n";
             const string boundarydelimiterend         = "------=_NextPart_000_0000_01C9A727.206DA6F0--\n";
             const string charset                      = "utf-8";
             const string base64encoding               = "base64";
             const string desktopsubject               = "Desktop";
             const string cachelocation                = "Content-Location: ";
             const string htmlContentType              = "text/html";
             const string gifContentType               = "image/gif";

            Response.ContentType = "message/rfc822"; // Force the browser to parse the MHTML document

            // Mail-style headers make the response a multipart/related message: the first part is
            // the HTML page and the later parts are the images.
            sbBody.Append("From: <Saved by ObriVia>\n");
            sbBody.Append("Subject: " + desktopsubject + "\n");
            sbBody.Append("Date: Tue, 01 Mar 2009 12:00:00 +0100\n");
            sbBody.Append("MIME-Version: 1.0\n");
            sbBody.Append("Content-Type: multipart/related;\n");
            sbBody.Append("  type=\""+ htmlContentType + "\";\n");
            sbBody.Append("  boundary=\"" + boundary + "\"\n\n");
            sbBody.Append("This is a multi-part message in MIME format.\n\n");
            sbBody.Append(boundarydelimiter);
            sbBody.Append("Content-Type: " + htmlContentType + ";\n");
            sbBody.Append("  charset=\"" + charset + "\"\n");
            sbBody.Append("Content-Transfer-Encoding: " + base64encoding + "\n");
            // The HTML part is given the current request URL as its location.
            sbBody.Append(cachelocation + BaseDir + Request.RawUrl + "\n\n");
            
            
            //
            // Convert the image page to base64 and write it to the buffer
            //

            sbBody.Append(Convert.ToBase64String(Encoding.Default.GetBytes(sbImages.ToString()),Base64FormattingOptions.InsertLineBreaks));
            sbBody.Append("\n\n");

            //
            // Write base64 MIME for all images
            //

            for (int i = 0; i < PrefixImgs.Count; i++)
            {
               string ImgPath = (String)PrefixImgs[i];

               // Applies the same filter as the HTML loop, so each image part corresponds to an
               // img tag emitted above; file existence is checked again here rather than reused.
               if (ImgPath.Length != 0 && ImgPath[0] != '-' && new FileInfo(RealPath + "/" + ImgPath).Exists)
               {
                  sbBody.Append(boundarydelimiter);
                  sbBody.Append("Content-Type: "+ gifContentType + "\n"); // It is assumed that all images in the CacheList are gif format          
                  sbBody.Append("Content-Transfer-Encoding: " + base64encoding + "\n");
                  // Each image part's location is the application path plus the URL-encoded
                  // relative path.
                  sbBody.Append(cachelocation + BaseDir + Request.ApplicationPath + "/" + HttpUtility.UrlEncode(ImgPath) + "\n\n");
                  FileStream fs = new FileStream(RealPath + "/" + ImgPath, FileMode.Open, FileAccess.Read);
                  byte[] fileBuffer = new byte[fs.Length];
                  fs.Read(fileBuffer, 0, (int)fs.Length);
                  fs.Close();
                  sbBody.Append(Convert.ToBase64String(fileBuffer,Base64FormattingOptions.InsertLineBreaks));
                  sbBody.Append("\n\n");
               }
            }

            sbBody.Append(boundarydelimiterend);
         }
         else
         {
            // In every other case the body is just the image page or fragment built above.
            sbBody.Append(sbImages.ToString());
         }
         string strBody = sbBody.ToString();

         //
         // Compute an ETag for the response body so that the browser can cache it
         //

         string strETag = CalculateETag(Encoding.Default.GetBytes(strBody));
         // Last-Modified comes from the desktop template's write time, not from the images, so
         // replacing an image alone does not change this header.
         DateTime mystery = new FileInfo(RealPath + "/Desktop_sm.htm").LastWriteTime;

         //
         // Ensure that the Last Modified flag makes sense. If the file is dated
         // later than the system clock on the server, then set the Last Modified flag to now.
         //
         if (mystery > DateTime.Now)
         {
             mystery = DateTime.Now;
         }
         Response.Cache.SetLastModified(mystery);

         // Check to see if the browser already holds a copy. If it does,
         // then return a Not Modified response.
         string old = Request.Headers["If-None-Match"];
         // The ETag is compared ignoring case. A missing header or any mismatch sends the full
         // body with the new ETag, while a match answers 304 with no body.
         if (old == null || String.Compare(strETag, old, true) != 0)
         {
            Response.Cache.SetETag(strETag);
            WriteStr(strBody);
         }
         else
         {
            Response.StatusCode = 304;
         }
      }
   }

   /// <summary>
   /// Queues an image path for RenderAllImages, storing background images with a leading '-'.
   /// </summary>
   public void AddToPreload(String ImgPath, bool ForBackGround)
   {
      if (!ForBackGround && Request != null)
      {
         // check image size
         try
         {
            int b1 = BrowserInfo();
            int b2 = BrowserInfo(true);
            // The size limit applies to IE 8 and to every browser type numbered above IE; other
            // browsers and older IE keep the requested mode. A file over 24576 bytes, say 30000,
            // is moved to the background list and logged as 29 KB, since the KB figure uses
            // integer division.
            if ((b1 == BROWSER_IE && b2 == 8) || (b1 > BROWSER_IE))
            {
               // Any failure here, such as a missing file, is swallowed by the catch and leaves
               // the image in the foreground list.
               int sz = (int)(new System.IO.FileInfo(RealPath + "\\" + ImgPath)).Length;
               if (sz > 24576)
               {
                  ForBackGround = true;
                  DTTObj.AddMsg(2, "", 119, "MainFrm.AddToPreload", "Image " + ImgPath + " has been added ForBackground because its size ("
                     + (sz / 1024).ToString() + " KB) exceedes 24KB");
               }
            }
         }
         catch (Exception) { }
      }
      // The '-' prefix is the only record of this choice, and RenderAllImages later splits the
      // list on it.
      PrelImgs.Add((ForBackGround ? "-" : "") + ImgPath);
   }

   /// <summary>
   /// Copies a text file line by line to the response, replacing one ## code word per line. Only
   /// the first ## pair on a line is examined, and String.Replace then swaps every copy of that
   /// word on the line; unknown words pass through unchanged. Each line is written with a '\n'
   /// ending whatever the file used.
   /// </summary>
   public void StreamFile(String FileName)
   {
      System.IO.StreamReader oFile = new System.IO.StreamReader(FileName);

      String Tx;
      while ((Tx = oFile.ReadLine()) != null)
      {
         int Pos = Tx.IndexOf("##");

         if (Pos != -1)
         {
            // The code word includes both markers, so for 'x ##INITAPP## y' it is '##INITAPP##':
            // its length is the distance to the second marker plus two.
            String CodeWord = Tx.Substring(Pos, Tx.IndexOf("##", Pos + 2) - Pos + 2);

            if (CodeWord.Equals("##SERVICEWORKER##"))
            {
                Tx = Tx.Replace(CodeWord, RD3UseManifest ? "true" : "false");
            }
            else if (CodeWord.Equals("##INITAPP##"))
            {
               // Produces 'InitRD4()' when UseRD4 is set and 'InitRD3()' otherwise.
               Tx = Tx.Replace(CodeWord, "InitRD" + (ParamsObj().UseRD4 ? "4" : "3") + "()");
            }
            else
                 if (CodeWord.Equals("##LOADCOMP##"))
            {
               Tx = Tx.Replace(CodeWord, RTCObj.GetConst("A969B933-E562-4106-A2FC-7ACF0F5ACC73", "Caricamento componenti..."));
            }
            else
                 if (CodeWord.Equals("##STARTAPP##"))
            {
               Tx = Tx.Replace(CodeWord, RTCObj.GetConst("AC242281-5AD7-429b-8ABD-09066BF18073", "Avvio applicazione..."));
            }
            else
            if (CodeWord.Equals("##APPLANGUAGE##"))
            {
               // The base GetAppLanguage returns null, and Replace with a null value removes the
               // code word, leaving the rest of the line.
               Tx = Tx.Replace(CodeWord, GetAppLanguage());
            }
            else
            if (CodeWord.Equals("##ACCENTCOLOR##"))
            {
               // iAccentColor holds red in the low byte, green in the next byte and blue in the
               // third; 0x336699 gives 'rgb(153, 102, 51)'.
               string color  = "rgb(" +
                  (iAccentColor & 255).ToString() + ", " +
                  ((iAccentColor & 65280) >> 8).ToString() + ", " +
                  ((iAccentColor & 16711680) >> 16).ToString() + ")";
               Tx = Tx.Replace(CodeWord, color);
            }
            else
            if (CodeWord.Equals("##IONDARKMODE##"))
            {
               Tx = Tx.Replace(CodeWord, ParamsObj().IonicDarkMode);
            }
            else
            if (CodeWord.Equals("##EMULATEIE##"))
            {
               // IE below version 10, or a setup without RD3, gets the IE7 emulation tag in place
               // of the word. Otherwise the whole line is replaced by the Edge tag, dropping any
               // other text on it.
               if ((BrowserInfo(false) == BROWSER_IE && BrowserInfo(true) < 10)
                   || (ParamsObj().UseRD3 == false))
               {
                  Tx = Tx.Replace(CodeWord, "<meta http-equiv='X-UA-Compatible' content='IE=EmulateIE7' />");
               }
               else
               {
                  Tx = "<meta http-equiv='X-UA-Compatible' content='IE=Edge,chrome=1' />";
               }
            }
         }

         WriteStr(Tx);
         WriteStr("\n");
      }

      oFile.Close();
   }

   /// <summary>
   /// Sends the file named by FileToSend as the response body, then clears FileToSend so the next
   /// request starts with no pending file.
   /// </summary>
   public virtual void IWStream_UserEvent(String EventName)
   {
      // An empty name is logged and handling ends here; FileToSend is already empty, so nothing
      // needs clearing.
      if (FileToSend.Length == 0)
      {
         DTTObj.AddMsg(1, "", 610, "MainFrm.IWStream", "Empty file name");
         return;
      }

      FileInfo oFile = new FileInfo(FileToSend);

      if (oFile.Exists)
      {
         try
         {
            // set request as end-to-end so that underling calls are not considered such
            DTTObj.SetRequestName("Open Document", "Open Document", 10);

            DTTObj.AddMsg(3, "", 655, "MainFrm.IWStream", "Open document request detected");

            String DefaultFileName = oFile.Name;
            // The extension comes without its leading dot, so 'report.pdf' gives 'pdf'.
            String Extension       = (oFile.Extension.Length > 0 ? oFile.Extension.Substring(1) : "");
            String MimeType        = "";
            String Size            = oFile.Length.ToString();

            //
            // try to guess mimetype from extension
            //

            if (Extension.Length > 0)
            {
               // The content type is set only when GetMimeType returns a non-empty type; otherwise
               // the response keeps its current type.
               MimeType = GetMimeType(Extension);
               if (MimeType.Length > 0)
               {
                  Response.ContentType = MimeType;
               }
            }

            //
            // download handling
            //

            if (("ZIP;RAR;BIN;".IndexOf(Extension.ToUpper()) > -1)
                || SaveAttachment)
            {
               //
               // force download
               //

               if (DefaultFileName.Length == 0)
               {
                  // The fallback name keeps the extension, for example 'document.zip'.
                  DefaultFileName = "document" + (Extension.Length > 0 ? "." + Extension : "");
               }

               // Files matched against 'ZIP;RAR;BIN;', and any file when SaveAttachment is set,
               // are sent as attachments. An empty extension also matches, because IndexOf of an
               // empty string returns 0.
               Response.AppendHeader("Content-Disposition", @"attachment;filename=""" + DefaultFileName + @"""");
            }
            else
            {
               //
               // open document in browser
               //

               Response.AppendHeader("Content-Disposition", @"inline;filename=""" + DefaultFileName + @"""");
            }

            DTTObj.AddMsg(3, "", 657, "MainFrm.IWStream", "About to download blob");
            DTTObj.AddParameter("", "", "File Name",  new IDVariant(DefaultFileName));
            DTTObj.AddParameter("", "", "Mime Type",  new IDVariant(MimeType));
            DTTObj.AddParameter("", "", "Size",       new IDVariant(Size));

            //
            // transfert file
            //

            BufferedStream oBufferedStream = new BufferedStream(new FileStream(oFile.FullName, FileMode.Open, FileAccess.Read));
            // Content-Length is taken from the file length before any bytes are copied.
            Response.AppendHeader("Content-Length", oBufferedStream.Length.ToString());

            // The file is copied to OutStr in 4096-byte chunks, so a large file never needs a
            // buffer of its own size.
            Byte[] oBuffer = new Byte[4096];
            int    iRead;

            while ((iRead = oBufferedStream.Read(oBuffer, 0, oBuffer.Length)) > 0)
            {
               OutStr.Write(oBuffer, 0, iRead);
            }

            oBufferedStream.Close();

            // The file is deleted only after the copy finished without an exception; on failure it
            // stays on disk.
            if (DeleteAfterDownload)
            {
               oFile.Delete();
            }

            // SaveAttachment is reset only after a successful transfer.
            SaveAttachment = false;
         }
         catch (System.Exception error)
         {
            DTTObj.AddMsg(1, "", 600, "MainFrm.IWStream", "Error sending file " + oFile.FullName + " in streaming: " + error);
         }
      }
      else
      {
         DTTObj.AddMsg(1, "", 610, "MainFrm.IWStream", "File \"" + oFile.FullName + "\" not found");
      }
      // Cleared after success, failure or a missing file alike.
      FileToSend = "";
   }

   /// <summary>
   /// Returns 0 when UseRD is off, 2 when it is on without RD3, and 3 otherwise; UseRD is checked
   /// first, so the RD3 setting is ignored without it.
   /// </summary>
   public int RDLevel()
   {
      if (!UseRD)
      {
         return 0;
      }

      if (!ParamsObj().UseRD3)
      {
         return 2;
      }

      return 3;
   }

   public int BrowserInfo()
   {
      return BrowserInfo(false);
   }

   /// <summary>
   /// Parses the User-Agent once and caches the type in BInfo_Type and the version in BInfo_Ver;
   /// later calls return the cached pair. Without a request it returns -1 and caches nothing, so a
   /// later call with a request still parses.
   /// </summary>
   public int BrowserInfo(bool flVersion)
   {
      //
      // Return values:
      // flVersion = false -> BROWSER_... constant
      // flVersion = true -> browser version (es: 6, 7, 8 for IE)
      //

      if (BInfo_Type != -1)
      {
         return (flVersion == false ? BInfo_Type : BInfo_Ver);
      }

      if (Request == null)
      {
         return -1;
      }

      // Table order sets both the resulting type (index plus one) and the priority: the first
      // entry found in the agent wins, since every accepted match ends the loop.
      String[] versions = { "MSIE ", "Chrome/", "Safari/", "Firefox/", "iPhone", "iPad", "Android", "Android"};

      String UA = Request.Headers["User-Agent"];

      if (UA != null)
      {
         // Setting BROWSER_OTHER marks the agent as parsed, so even an unmatched agent is not
         // parsed again.
         BInfo_Type = BROWSER_OTHER;

         for (int i = 1; i <= versions.Length; i++)
         {
            String v = versions[i - 1];

            int Pos = UA.IndexOf(v);

            if (Pos != -1)
            {
                // Safari/ also appears in mobile agents, so it is skipped when a mobile token is
                // present, letting the later iPhone, iPad or Android entry match.
                if (!(v == "Safari/" &&
                        (UA.IndexOf("iPhone") >= 0 ||
                         UA.IndexOf("iPad") >= 0 ||
                         UA.IndexOf("Android") >= 0 ||
                         UA.IndexOf("IEMobile") >= 0)))
                {
                   // Chrome on Android is classed as Android. For example, '... Android 10; ...
                   // Chrome/90.0 Mobile Safari/537.36' skips Chrome/ and Safari/, matches Android
                   // at index 7, becomes BROWSER_ANDF because of 'Mobile', and gets version 3.
                   if (!(v == "Chrome/" && UA.IndexOf("Android") >= 0))
                   {
                      // An agent that mentions iPhone or Android is not taken as that device when
                      // it also carries IEMobile.
                      if (!((v == "iPhone" || v == "Android") && UA.IndexOf("IEMobile") >= 0))
                      {
                        BInfo_Type = i;
                        // Legacy Edge agents also contain Chrome/, so the version is then read
                        // after 'Edge/': 'Chrome/70.0 ... Edge/18.17763' gives BROWSER_EDGE with
                        // version 18.
                        if (v == "Chrome/" && UA.IndexOf("Edge/") >= 0)
                        {
                            BInfo_Type = UA.IndexOf("Windows Phone") >= 0 ? BROWSER_EDGEPHONE: BROWSER_EDGE;
                            v = "Edge/";
                            Pos = UA.IndexOf(v);
                        }
                        if (v == "Android" && UA.Contains("Mobile"))
                           BInfo_Type = BROWSER_ANDF;
                        // The version is read after 'Version/' rather than after 'Safari/', so
                        // 'Version/14.0.3 Safari/605.1.15' gives 14. Without Version/, the type
                        // stays Safari and BInfo_Ver is left as it was.
                        if (v == "Safari/")
                        {
                           // special case for version
                           v = "Version/";
                           Pos = UA.IndexOf(v);
                           if (Pos == -1)
                              break;
                        }

                        if (v == "iPhone" || v == "iPad" || v == "Android")
                        {
                           // Mobile platforms get a fixed version of 3 instead of a parsed one.
                           BInfo_Ver = 3; // >= iPhone 3.x/iPad/Android
                           break;
                        }

                        if (v == "MSIE " && UA.Contains(" ARM"))
                           BInfo_Type = BROWSER_IARM;

                        // The version is the text between the token and the next dot, so 'MSIE
                        // 8.0' gives 8. With no dot, or with text that does not parse, the type is
                        // kept and BInfo_Ver is left unchanged.
                        int PosP = UA.IndexOf('.', Pos);
                        if (PosP == -1)
                            break;

                        try
                        {
                            Pos += v.Length;
                            BInfo_Ver = Int32.Parse(UA.Substring(Pos, PosP - Pos));
                        }
                        catch (System.Exception)
                        {
                            break;
                        }
                        break;
                     }
                  }
               }
            }
         }
         // IE 11 does not report "MSIE " in its user agent
         if (BInfo_Type == BROWSER_OTHER)
         {
            // Trident 7.0 and 8.0 are taken as IE 11. Agents with ' ARM' become IARM, or EDGEPHONE
            // when they also contain 'Phone '.
            if (UA.IndexOf("Trident/7.0") != -1 || UA.IndexOf("Trident/8.0") != -1)
            {
               if (UA.Contains(" ARM"))
               {
                  BInfo_Type = (UA.Contains("Phone ")) ? BROWSER_EDGEPHONE : BROWSER_IARM;
               }
               else
               {
                  BInfo_Type = BROWSER_IE;
               }
               BInfo_Ver = 11;
            }
         }
      }
      return flVersion == false ? BInfo_Type : BInfo_Ver;
   }

   /// <summary>
   /// Updates EnableGFX and calls RD3Change(12) only when the value actually differs, so setting
   /// the same value again does nothing.
   /// </summary>
   public void set_EnableGFX(bool enabled)
   {
      if (ParamsObj().EnableGFX != enabled)
      {
         ParamsObj().EnableGFX = enabled;
         RD3Change(12);
      }
   }

   public bool EnableSound()
   {
	   return ParamsObj().EnableSound;
   }

   /// <summary>
   /// Follows the same pattern as set_EnableGFX, with change code 14.
   /// </summary>
   public void set_EnableSound(bool enabled)
   {
      if (ParamsObj().EnableSound != enabled)
      {
         ParamsObj().EnableSound = enabled;
         RD3Change(14);
      }
   }

   /// <summary>
   /// The base version returns null, so StreamFile removes the ##APPLANGUAGE## word entirely.
   /// </summary>
   public virtual String GetAppLanguage()
   {
      return null;
   }

   /// <summary>
   /// The shorter overloads fill each missing flag with true before Glb.GetAppUrl builds the
   /// address.
   /// </summary>
   public virtual String GetAppUrl()
   {
      return GetAppUrl(true);
   }

   public virtual String GetAppUrl(bool defDoc)
   {
      return GetAppUrl(defDoc, true);
   }

   public virtual String GetAppUrl(bool defDoc, bool defPort)
   {
      return Glb.GetAppUrl(defDoc, defPort);
   }

   /// <summary>
   /// Returns CompOwnerNT if set, otherwise whatever the CompOwner chain yields recursively, and
   /// this object when neither is set.
   /// </summary>
   public IWebEntryPoint GetApplication()
   {
      if (CompOwnerNT != null)
      {
         return CompOwnerNT;
      }

      if (CompOwner != null)
      {
         return CompOwner.GetApplication();
      }

      return this;
   }

   /// <summary>
   /// Returns an empty string without a request; with a request, whatever the User-Agent header
   /// lookup yields is returned as is.
   /// </summary>
   public String UserAgent()
   {
      if (Request == null)
      {
         return "";
      }

      return Request.Headers["User-Agent"];
   }

   public void SetWebServiceURL(String Name, String Url)
   {
      WebServicesUrl[ Name ] = Url;
   }

   public void AddTempFile(String FilePath)
   {
      TempFiles.Add(FilePath);
   }

   /// <summary>
   /// Commands are only queued in RD3CliExecute, not run here.
   /// </summary>
   public void ExecuteOnClient(String Command)
   {
      RD3CliExecute.Add(Command);
   }

   public int OpenFormsCount()
   {
      return StackForm.Count;
   }

   /// <summary>
   /// Index is used directly on StackForm; OpenFormsCount gives the valid range, 0 to count minus
   /// one.
   /// </summary>
   public WebForm GetOpenForm(int Index)
   {
      return (WebForm)StackForm[Index];
   }

   /// <summary>
   /// Passes -1, false or null for every optional value, which the full overload treats as absent.
   /// </summary>
   public void SoundAction(string Action, string SoundName)
   {
      SoundAction(Action, SoundName, -1, -1, -1, false, false, null);
   }

   /// <summary>
   /// Adds a 'sound' client event named after the sound and writes each optional attribute only
   /// when it differs from its sentinel: -1 for numbers, false for flags, null or empty for the
   /// video div. For example, volume 50 with t1 and t2 at -1 writes only action and volume.
   /// </summary>
   public void SoundAction(string Action, string SoundName, int volume, int t1, int t2, bool notify, bool progress,
      string videodiv)
   {
      RD3Event evt = RD3AddEvent("sound", SoundName);
      evt.SetAttribute("action", Action);
      if (volume != -1)
      {
         evt.SetAttribute("volume", volume.ToString());
      }

      if (t1 != -1)
      {
         evt.SetAttribute("t1", t1.ToString());
      }

      if (t2 != -1)
      {
         evt.SetAttribute("t2", t2.ToString());
      }

      if (notify)
      {
         evt.SetAttribute("notify", "1");
      }

      if (progress)
      {
         evt.SetAttribute("progress", "1");
      }

      if ((videodiv != null) && (videodiv.Length > 0))
      {
         evt.SetAttribute("video", videodiv);
      }
   }

   /// <summary>
   /// Forwards every argument to the longer overload, adding null as the final one.
   /// </summary>
   public void ShowTooltip(String Text, String Title, String ObjID, int AnchorX, int AnchorY, int Position,
      int ShowDelay, int HideDelay, bool ShowOnInactivity, int Width, int Height, String Style, bool HasWhisker)
   {
      ShowTooltip(Text, Title, ObjID, AnchorX, AnchorY, Position, ShowDelay, HideDelay, ShowOnInactivity, Width, Height, Style,
         HasWhisker, null);
   }

}
}
