/*
 * Exposes the native licence routines as static methods that return bool. Each method brackets its
 * native work between LicenseManagerWrapper.RN_Init and RN_Uninit, and it reports true only when
 * the native call returns exactly 1. HaveLicense and GetLicense look up the content, and for
 * GetLicense also the pass, through ContentManager by content ID. DeleteLicense revokes using
 * explicit arguments, and its short overload supplies the default revoke and acknowledgement
 * endpoints. Individualize takes no input.
 */
using System;
using System.IO;

namespace MediaManager
{
    public class LicenseManager
    {
        /// <summary>
        /// These serve as the defaults for the short DeleteLicense overload; callers can pass other
        /// endpoints to the long overload.
        /// </summary>
        public const string LICREVOKE_URL = "http://licenseserver.vendor.example/DRM/DeAuth.ashx";
        public const string LICREVOKE_ACK_URL = "http://licenseserver.vendor.example/DRM/DeAuthAck.ashx";

        public static bool HaveLicense(string contentid)
        {
            LicenseManagerWrapper.RN_Init();
            
            Content content = ContentManager.GetContentById(contentid);
            // Starting at -1 means that unknown content skips the native call and makes the method
            // return false.
            int ret = -1;
            if (content != null)
            {                
                // The native call gets the bare file name and the full path, which Path.Combine
                // builds, for example "D:\Media" plus "a.wmv" gives "D:\Media\a.wmv". The asset
                // type is cast to int for the native call.
                ret = LicenseManagerWrapper.RN_HaveLicense(content.FileName, Path.Combine(content.FilePath, content.FileName), (int)content.AssertType);
            }
            
            LicenseManagerWrapper.RN_Uninit();

            // Only a native result of exactly 1 means licensed. A result of 0, -1 or any other
            // code gives false.
            return ret == 1;
        }

        public static bool GetLicense(string contentid)
        {
            LicenseManagerWrapper.RN_Init();

            Content content = ContentManager.GetContentById(contentid);
            int ret = -1;
            if (content != null)
            {
                Framework.UTrace.TraceOut.Critical("trying to get license for: {0}", content.FileName);
                Pass pass = ContentManager.GetPassByContentId(contentid);
                // Without a pass and SKU there is no licence URL, so no licence.
                if (pass != null && pass.Sku != null)
                {
                    // The licence is requested from the SKU's licence URL, and only the file name
                    // is sent, not the full path.
                    ret = LicenseManagerWrapper.RN_GetLicense(pass.Sku.LicenseUrl, content.FileName, (int)content.AssertType);
                }
                Framework.UTrace.TraceOut.Critical("get license end, result: {0}", ret);
            }

            LicenseManagerWrapper.RN_Uninit();

            return ret == 1;
        }

        public static bool DeleteLicense(string licurl, int passid, string appId, string filePath, ELicenseType assetType, out long lRetval)
        {
            return DeleteLicense(LICREVOKE_URL, LICREVOKE_ACK_URL, licurl, passid, appId, filePath, assetType, out lRetval);
        }

        public static bool DeleteLicense(string licRevokeUrl, string licRevokeAckUrl, string licurl, int passid, string appId, string filePath, ELicenseType assetType, out long lRetval)
        {
            // Presetting lRetval guarantees the out value is -1 if an exception occurs before the
            // native call writes it.
            lRetval = -1;
            int ret = -1;
            try
            {
                LicenseManagerWrapper.RN_Init();
                Framework.UTrace.TraceOut.Info("start to revoke license: licRevokeUrl: {0}\nlicRevokeAckUrl: {1}\nlicurl: {2}\npassid: {3}\nappId:{4}\nfilePath: {5}\nassetType: {6}", licRevokeUrl, licRevokeAckUrl, licurl, passid, appId, filePath, assetType);
                // The pass ID is converted to its decimal string form, for example 42 becomes
                // "42", before it is handed to native code.
                ret = LicenseManagerWrapper.RN_DeleteLicense(licRevokeUrl, licRevokeAckUrl, passid.ToString(), appId, filePath, (int)assetType, out lRetval);
                Framework.UTrace.TraceOut.Info("revoke result: {0}", lRetval);

                // Returning inside the try block still runs the finally block, so RN_Uninit is
                // called on success, on failure and on exception.
                return ret == 1;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and control falls through to return
                // false.
                Framework.UTrace.TraceOut.Error("delete license error: {0}", ex.Message);
            }
            finally
            {
                LicenseManagerWrapper.RN_Uninit();
            }
            return false;
        }

        public static bool Individualize()
        {
            int ret = -1;
            LicenseManagerWrapper.RN_Init();
            // Like the other methods, this treats only a native result of 1 as success.
            ret = LicenseManagerWrapper.RN_Individualize();
            Framework.UTrace.TraceOut.Info("Individualize result: {0}", ret);
            LicenseManagerWrapper.RN_Uninit();

            return ret == 1;
        }
    }
}
