/*
 * Writes client settings as attributes on an XML node and forwards two event hooks by name.
 * SetRD3Property takes an index and writes the matching attribute to the node it is given. When
 * nodef is true, most cases skip writing if the value matches a fixed value, so only values that
 * differ are sent. Integer colours are written as CSS-style rgb() strings with red taken from the
 * lowest byte. ShowDesktop does nothing here, and the two On* methods pack their arguments in
 * parameter order and pass them to DispatchToComp with the method name as a string.
 */
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Web;
using System.IO;

namespace com.obrivia.ids
{
    public partial class WebEntryPoint : IWebEntryPoint
    {
        /// <summary>
        /// The switch has no case 9, so idx 9 or any value outside 0 to 27 writes nothing. Cases 0,
        /// 1, 5, 10, 11, 13, 16 and 19 ignore nodef and always write. Every other case checks nodef
        /// before writing.
        /// </summary>
        private void SetRD3Property(int idx, XMLNode t, bool nodef)
        {
            switch (idx)
            {
                case 0:           // Caption for IJ window 
                    {
                        // With this attribute and the next two, the value is written as it stands,
                        // even when empty.
                        t.SetAttribute("cap", iCaption.stringValue());
                        return;
                    }
                case 5:        // Welcome URL 
                    {
                        t.SetAttribute("wel", iWelcomeURL);
                        return;
                    }
                case 13:          // Predefined menu structure 
                    {
                        t.SetAttribute("met", MenuType.ToString());
                        return;
                    }
                case 1:           // Atomatic refreh for SSE mode 
                    {
                        int v;
                        v = this.RefreshInterval().intValue();

                        // This maps the stored interval to the value sent. For example, -1 gives
                        // 0, 0 gives 20, and 5 gives 5000. Other negative numbers are also
                        // multiplied, so -3 gives -3000.
                        switch (v)
                        {
                            case -1:
                                v = 0;
                                break;
                            case 0:
                                v = 20;
                                break;
                            default:
                                v = v * 1000;
                                break;
                        }
                        t.SetAttribute("rfi", v + "");
                        return;
                    }
                case 16:   // Loctaion of refresh icon 
                    {
                        t.SetAttribute("rlo", this.RefreshLocation().stringValue());
                        return;
                    }
                case 19:   // Motion threshold(s) 
                    {
                        // Both thresholds go into one attribute separated by "|", with the
                        // acceleration threshold first.
                        t.SetAttribute("mth", iAccelMotionThreshold.stringValue() + "|" + iRotMotionThreshold.stringValue());
                        return;
                    }
                case 2:            // Widget/Run 
                    {
                        // When nodef is true, only the "1" case is sent. Without nodef, "0" is
                        // also written.
                        if (!WidgetMode && nodef) return;
                        t.SetAttribute("wid", WidgetMode ? "1" : "0");
                        return;
                    }
                case 3:        // Active form ident 
                    {
                        // ActiveForm() is called up to three times here. With no active form and
                        // nodef false, the attribute is written as an empty string.
                        if (ActiveForm() == null && nodef) return;
                        t.SetAttribute("act", ActiveForm() != null ? ActiveForm().GetRD3Ident() : "");
                        return;
                    }
                case 4:       // Decimal character (use comma or point) 
                    {
                        if (!ParamsObj().UseDecimalDot && nodef) return;
                        t.SetAttribute("dec", ParamsObj().UseDecimalDot ? "1" : "0");
                        return;
                    }
                case 6:        // DTT button number 
                    {
                        int butt = 0;
                        // Button 1 is chosen when the level is above zero and tracing is off.
                        if (DTTObj.Level > 0 && !DTTObj.TraceEnabled) butt = 1;

                        // This check runs second and overrides button 1 with 2. It can do so even
                        // when Level is 0, as long as help is enabled, tracing is off and
                        // CanSendHelpMail(false) returns true.
                        if (DTTObj.HelpEnabled && !DTTObj.TraceEnabled && DTTObj.CanSendHelpMail(false))
                            butt = 2;

                        // Under nodef, button 0 is never sent.
                        if (butt == 0 && nodef) return;

                        t.SetAttribute("dbi", butt + "");
                        return;
                    }
                case 7:          // Active help file 
                    {
                        if (ActiveHelpFile().Length == 0 && nodef) return;
                        t.SetAttribute("hlp", ActiveHelpFile());
                        return;
                    }
                case 8:             // Picture shown 
                    {
                        if (iImage.Length == 0 && nodef) return;
                        t.SetAttribute("img", iImage);
                        return;
                    }
                case 27:          // Language neutral identification of current language 
                    {
                        // Unlike the other cases, this one writes nothing at all when nodef is
                        // true. Otherwise it sets "lan" and "par" on the same node, then lets
                        // RD3ServerParams add its own attributes to that node.
                        if (nodef) return;
                        t.SetAttribute("lan", GetAppLanguage());
                        t.SetAttribute("par", "1");
                        RD3ServerParams(t);
                        return;
                    }
                case 10:       // File name gif to be used as progress bar 
                    {
                        t.SetAttribute("prg", ProgrBarFileName());
                        return;
                    }
                case 11:        // Global entry point string 
                    {
                        t.SetAttribute("ent", RD3EntryPoint);
                        return;
                    }
                case 12:        // Enable GFX 
                    {
                        // This test is inverted compared with cases 2 and 4. Here a true value is
                        // the one skipped under nodef, so only "0" is sent.
                        if (ParamsObj().EnableGFX && nodef) return;
                        t.SetAttribute("ena", ParamsObj().EnableGFX ? "1" : "0");
                        return;
                    }
                case 14:      // Enable sound 
                    {
                        // This follows the same pattern as case 12: under nodef only a disabled
                        // sound setting produces "snd".
                        if (ParamsObj().EnableSound && nodef) return;
                        t.SetAttribute("snd", ParamsObj().EnableSound ? "1" : "0");
                        return;
                    }
                case 15:        // Show logof icon 
                    {
                        // "shl" becomes "1" when a logoff URL is set and "0" when it is empty.
                        // Under nodef only "0" is sent.
                        if (!iLogoffURL.Equals("") && nodef) return;
                        t.SetAttribute("shl", iLogoffURL.Equals("") ? "0" : "1");
                        return;
                    }
                case 17:     // Width of side menu fixed part 
                    {
                        // The width is compared and written as a plain integer.
                        if (iSideMenuWidth == 160 && nodef) return;
                        t.SetAttribute("smw", iSideMenuWidth + "");
                        return;
                    }
                case 18:           // Color scheme for v31 theme 
                    {
                        if (iAccentColor == 12747008 && nodef) return;
                        // The low byte becomes the first rgb() component, the next byte the second
                        // and the third byte the last. Bits above 24 are dropped. For example,
                        // 0x123456 gives "rgb(86, 52, 18)" and 0x0000FF gives "rgb(255, 0, 0)".
                        t.SetAttribute("acc", "rgb(" + (iAccentColor & 0xff) + ", " + ((iAccentColor & 0xff00) >> 8) + ", " + ((iAccentColor & 0xff0000) >> 16) + ")");
                        return;
                    }
                case 20:           // Various visual features 
                    {
                        // The flags are sent as one decimal number, not split into separate bits.
                        if (iVisualFlags == 3839 && nodef) return;
                        t.SetAttribute("vfl", iVisualFlags + "");
                        return;
                    }
                case 21:        // Color for secondary commands 
                    {
                        if (iSecondaryColor == 6609714 && nodef) return;
                        // This uses the same byte-to-rgb conversion as case 18, applied to
                        // iSecondaryColor.
                        t.SetAttribute("scl", "rgb(" + (iSecondaryColor & 0xff) + ", " + ((iSecondaryColor & 0xff00) >> 8) + ", " + ((iSecondaryColor & 0xff0000) >> 16) + ")");
                        return;
                    }
                case 22:           // Color for destructive commands 
                    {
                        if (iDangerColor == 4013557 && nodef) return;
                        t.SetAttribute("dcl", "rgb(" + (iDangerColor & 0xff) + ", " + ((iDangerColor & 0xff00) >> 8) + ", " + ((iDangerColor & 0xff0000) >> 16) + ")");
                        return;
                    }
                case 23:            // Color for remark labels 
                    {
                        // Each remaining colour case checks its own fixed value under nodef, then
                        // converts in the same way.
                        if (iLightColor == 16053492 && nodef) return;
                        t.SetAttribute("lcl", "rgb(" + (iLightColor & 0xff) + ", " + ((iLightColor & 0xff00) >> 8) + ", " + ((iLightColor & 0xff0000) >> 16) + ")");
                        return;
                    }
                case 24:             // Color for tabs/tab pages and border/fill 
                    {
                        if (iDarkColor == 2236962 && nodef) return;
                        t.SetAttribute("dcd", "rgb(" + (iDarkColor & 0xff) + ", " + ((iDarkColor & 0xff00) >> 8) + ", " + ((iDarkColor & 0xff0000) >> 16) + ")");
                        return;
                    }
                case 25:           // Color for charts 
                    {
                        if (iBrightColor == 2474495 && nodef) return;
                        t.SetAttribute("bcl", "rgb(" + (iBrightColor & 0xff) + ", " + ((iBrightColor & 0xff00) >> 8) + ", " + ((iBrightColor & 0xff0000) >> 16) + ")");
                        return;
                    }
                case 26:          // Color for progress bar 
                    {
                        if (iVibrantColor == 10040166 && nodef) return;
                        // This is the last colour case. After the switch, an index that matched no
                        // case falls through and leaves the node unchanged.
                        t.SetAttribute("vcl", "rgb(" + (iVibrantColor & 0xff) + ", " + ((iVibrantColor & 0xff00) >> 8) + ", " + ((iVibrantColor & 0xff0000) >> 16) + ")");
                        return;
                    }
            }
        }
        /// <summary>
        /// This has an empty body and is virtual, so calling it here has no effect unless a
        /// subclass overrides it.
        /// </summary>
        public virtual void ShowDesktop()
        {
        }
        public virtual void OnBrowserMessage(IDVariant Message, XMLNode Node, IDVariant Skip)
        {
            // The array order matches the parameter list, and the method name is passed as a
            // string so DispatchToComp can route the call.
            DispatchToComp("OnBrowserMessage", new object[] { Message, Node, Skip });
        }
        public virtual void OnException(IDVariant Header, IDVariant Number, IDVariant Description, IDVariant Effects, IDVariant Actions, IDVariant Source, IDVariant Skip)
        {
            // All seven arguments, including Skip, go through in declaration order, in the same
            // way as OnBrowserMessage.
            DispatchToComp("OnException", new object[] { Header, Number, Description, Effects, Actions, Source, Skip });
        }
    }
}
