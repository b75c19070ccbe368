/*
 * Opens a WhatsApp chat or a social-media profile in its native app by building an app-specific
 * URI scheme link and handing it to the Xamarin.Essentials launcher. Chat implements
 * IWhatsAppChat, and its single method picks the link from the Apps value. For several apps the
 * link path differs by platform. The method reports success as a bool instead of throwing.
 */
using IPatient.Models.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IPatient.Services.WhatsApp
{
    public class Chat : IWhatsAppChat
    {
        /// <summary>
        /// phoneNumber is used only for Apps.Whatsapp, where it is appended to the link as given
        /// and the chat opens prefilled with the text hi.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> OpenWhatsApp( string phoneNumber, Apps app ) 
        {
            try
            {
                string UrlPath = string.Empty;
                switch (app)
                {
                    case Apps.Whatsapp:
                        UrlPath = "whatsapp://send?phone=" + phoneNumber + "&text=hi";
                        break;
                    case Apps.Facebbook:
                        UrlPath = "fb://profile/100000000000";
                        if (Device.RuntimePlatform == "iOS")
                        {
                            UrlPath = "fb://profile/100000000000";
                        }
                        else
                        {
                            UrlPath = "fb://page/100000000000";
                        }
                        break;
                    case Apps.Twitter:
                        UrlPath = "twitter://user?screen_name=BralefenLab";
                        break;
                    case Apps.Instagram:
                        UrlPath = "instagram://user?username=bralefenlab";
                        break;
                    case Apps.Youtube:
                        if (Device.RuntimePlatform == "iOS")
                        {
                            UrlPath = "youtube://www.youtube.com/user/BralefenLab";
                        }
                        else
                        {
                            UrlPath = "vnd.youtube://user/BralefenLab";
                        }
                        break;
                    case Apps.Linkedin:
                        if (Device.RuntimePlatform == "iOS")
                        {
                            UrlPath = "linkedin://company/bralefenlab";
                        }
                        else
                        {
                            UrlPath = "linkedin://profile/company/bralefenlab";
                        }
                        break;
                    // Unlisted Apps values leave UrlPath empty, and it still reaches the launcher
                    // below.
                    default:
                        break;
                }
                // On iOS OpenAsync returns no result, so true here means only that no exception
                // was thrown; on other platforms TryOpenAsync's own result is returned.
                if ( Device.RuntimePlatform == "iOS" )
                {
                    await global::Xamarin.Essentials.Launcher.OpenAsync( UrlPath ).ConfigureAwait( true );
                    return true;
                }
                else
                {
                    return await Launcher.TryOpenAsync( UrlPath );
                }

            }
            catch (System.Exception)
            {
                // Any exception in the try block, including from the launcher, becomes false, so
                // callers never see it.
                return false;
            }
        }
    }
}
