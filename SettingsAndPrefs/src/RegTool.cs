using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using Framework;

namespace SettingsAndPrefs
{
    public class RegTool
    {
        #region Registry Handling

        /// <summary>
        /// Maps a hive enum to its predefined root key; any value not listed falls back to
        /// HKEY_LOCAL_MACHINE.
        /// </summary>
        private static RegistryKey RegistryRoot(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.ClassesRoot: return Registry.ClassesRoot;
                // "Static masters: " + "HKEY_CURRENT_CONFIG";
                case RegistryHive.CurrentConfig: return Registry.CurrentConfig;
                // "Per user settings: " + "HKEY_CURRENT_USER; 
                // WARNING - ONLY VALID FROM INSIDE EITHER SERVICE OR APPLICATION YOU WANT TO KNOW WHICH USER CALLED
                case RegistryHive.CurrentUser: return Registry.CurrentUser;
                // "Dynamic values" + "HKEY_DYN_DATA";
                case RegistryHive.DynData: return Registry.DynData;
                // "Computer-wide default options" + "HKEY_LOCAL_MACHINE" ;
                case RegistryHive.LocalMachine: return Registry.LocalMachine;
                // "Computer-wide options" + "HKEY_PERFORMANCE_DATA";
                case RegistryHive.PerformanceData: return Registry.PerformanceData;
                // "User specifig default values" + "HKEY_USERS": 
                // WARNING - SYSTEM USERS NOT NORMALLY PRESENT FROM INSIDE APPLICATION (ONLY INSIDE SERVICE) TO WORK WITH!
                case RegistryHive.Users: return Registry.Users;
                default: return Registry.LocalMachine;
            }
        }

        static public void SetRegistryValue(RegistryHive hive, string sRegPath, string sKeyName, Object value, RegistryValueKind valueKind)
        {
            // A null value is silently ignored, so nothing is written and no trace is made.
            if (value == null)
                return;
            if (sRegPath == null)
                sRegPath = "";
            if (sKeyName == null)
                sKeyName = "";
            RegistryKey oRegistryKey = null;
            try
            {
                // Opening writable first and creating only on null lets an existing key keep its
                // other values; CreateSubKey also opens the key writable.
                oRegistryKey = RegistryRoot(hive).OpenSubKey(sRegPath, true);
                if (oRegistryKey == null)
                    oRegistryKey = RegistryRoot(hive).CreateSubKey(sRegPath);
                oRegistryKey.SetValue(sKeyName, value, valueKind);
                oRegistryKey.Close();
            }
            catch (Exception e)
            {
                UTrace.TraceOut.Error(e);
                if (oRegistryKey != null)
                    oRegistryKey.Close();
                // Argument errors, such as a value that does not match valueKind, are rethrown
                // after tracing; every other failure is only traced and swallowed.
                if (e is System.ArgumentException)
                {
                    throw;
                }
            }
        }

        //                                 hive = Registry Hive
        //                                                sRegPath = registry path with value name
        //                                                                sKeyName = Registry value name
        // HKEY_LOCAL_MACHINE = "Computer-wide default options"
        //                                   Registry.LocalMachine
        static public Object GetRegistryValue(RegistryHive hive, string sRegPath, string sKeyName, Object defaultValue)
        {
            if (sRegPath == null)
                sRegPath = "";
            if (sKeyName == null)
                sKeyName = "";
            RegistryKey oRegistryKey = null;
            try
            {
                bool boolOpenedForWrite = false;
                // create registry path if not there
                // open or if read only open read only

                try
                {
                    oRegistryKey = RegistryRoot(hive).OpenSubKey(sRegPath, true);
                    UTrace.TraceOut.Info("{0}", new Object[] { "Open registry key " + RegistryPath(hive, sRegPath) + " for write" });
                    // Reaching here means the key opened writable, so a missing value below gets a
                    // non-null default written back; if the writable open was denied, only the
                    // read-only open runs and nothing is written.
                    boolOpenedForWrite = true; // set boolOpenedForWrite so a missing value gets the default written
                }
                catch (System.Security.SecurityException e)
                {
                    UTrace.TraceOut.Error(e);
                    oRegistryKey = RegistryRoot(hive).OpenSubKey(sRegPath, false);
                    UTrace.TraceOut.Info("{0}", new Object[] { "Open registry key " + RegistryPath(hive, sRegPath) + " for read" });
                }

                // OpenSubKey returns null when the path does not exist, so the key is created; a
                // failed create is traced and leaves the key null, which falls through to
                // returning the default.
                if (oRegistryKey == null)
                {
                    try
                    {
                        oRegistryKey = RegistryRoot(hive).CreateSubKey(sRegPath);
                    }
                    catch (Exception e1)
                    {
                        UTrace.TraceOut.Error("Error creating registry sub key " + RegistryPath(hive, sRegPath));
                        UTrace.TraceOut.Error(e1);
                    }
                    UTrace.TraceOut.Info("{0}", new Object[] { "Create registry key " + RegistryPath(hive, sRegPath) });
                }

                if (oRegistryKey != null)
                {
                    // The value is held in a local so the key can be closed before returning.
                    Object objReturnValue; // we cant just return because we need to close the reg key


                    objReturnValue = oRegistryKey.GetValue(sKeyName);

                    // GetValue returns null for an absent value, so an existing value is returned
                    // as stored and the default is used only when the value is missing.
                    if (objReturnValue == null)
                    {
                        if (boolOpenedForWrite && defaultValue != null)
                        {
                            // SetValue without a kind infers it from the runtime type of
                            // defaultValue; a null defaultValue is not written.
                            oRegistryKey.SetValue(sKeyName, defaultValue);
                            UTrace.TraceOut.Info("{0}", new Object[] { "Set registry value " + RegistryPath(hive, sRegPath, sKeyName) });
                        }
                        objReturnValue = defaultValue;
                    }
                    else
                    {
                        UTrace.TraceOut.Info("{0}", new Object[] { "Get registry value " + RegistryPath(hive, sRegPath, sKeyName) });
                    }
                    oRegistryKey.Close();

                    return objReturnValue;
                }
                else
                {
                    UTrace.TraceOut.Info("{0}", new Object[] { "Use default value because of failing to open registry key " + RegistryPath(hive, sRegPath, sKeyName) });
                    if (oRegistryKey != null)
                        oRegistryKey.Close();
                    return defaultValue;
                }
            }
            catch (System.Security.SecurityException e)
            {
                UTrace.TraceOut.Error(e);
                if (oRegistryKey != null)
                    oRegistryKey.Close();
                return defaultValue;
            }

        }

        static public string GetStringValue(RegistryHive hive, string sRegPath, string sKeyName, string defaultValue)
        {
            Object objReturnValue = GetRegistryValue(hive, sRegPath, sKeyName, defaultValue);
            // Also reached when both the stored value and defaultValue are null, which yields an
            // empty string instead of null.
            if (objReturnValue == null)
                return "";
            // The exact type must be string; a REG_MULTI_SZ value comes back as string[] and is
            // reported as invalid, returning an empty string.
            if (objReturnValue.GetType() != typeof(string))
            {
                UTrace.TraceOut.Critical("{0}", new Object[] { "Invalid data type of registry value " + RegistryPath(hive, sRegPath, sKeyName) });
                return "";
            }
            return (string)objReturnValue;
        }
        //-----------------------------------------------------------------------------------

        //                                 hive = Registry Hive
        //                                                     sRegPath = registry path with value name
        //                                                                        sKeyName = Registry value name   
        // HKEY_LOCAL_MACHINE = "Computer-wide default options"
        //                                   Registry.LocalMachine
        static public Object GetRegistryValue(RegistryHive hive, string sRegPath, string sKeyName)
        {
            if (sRegPath == null)
                sRegPath = "";
            if (sKeyName == null)
                sKeyName = "";
            RegistryKey oRegistryKey = null;
            try
            {
                // Opens read-only and never creates the key, unlike the overload with a default,
                // so a missing key or value yields null with no write.
                oRegistryKey = RegistryRoot(hive).OpenSubKey(sRegPath);

                if (oRegistryKey == null)
                {
                    UTrace.TraceOut.Info("{0}", new Object[] { "Fail to open registry key " + hive.ToString() + "\\" + sRegPath });
                    return null;
                }
                Object objReturnValue = oRegistryKey.GetValue(sKeyName);
                if (objReturnValue == null)
                {
                    UTrace.TraceOut.Info("{0}", new Object[] { "Fail to get registry value of key " + sKeyName + " under " + hive.ToString() + "\\" + sRegPath });
                }

                oRegistryKey.Close();
                return objReturnValue;
            }
            catch (System.Security.SecurityException e)
            {
                UTrace.TraceOut.Error(e);
                if (oRegistryKey != null)
                    oRegistryKey.Close();
                return null;
            }
        }

        static public string GetStringValue(RegistryHive hive, string sRegPath, string sKeyName)
        {
            Object objReturnValue = GetRegistryValue(hive, sRegPath, sKeyName);
            if (objReturnValue == null)
                return "";
            if (objReturnValue.GetType() != typeof(string))
            {
                UTrace.TraceOut.Critical("{0}", new Object[] { "Invalid data type of registry value " + RegistryPath(hive, sRegPath, sKeyName) });
                return "";
            }
            return (string)objReturnValue;
        }
        //-----------------------------------------------------------------------------------

        //                                 hive = Registry Hive
        //                                                sRegPath = registry path with value name
        //                                                                sKeyName = Registry value name
        // HKEY_LOCAL_MACHINE = "Computer-wide default options"
        //                                   Registry.LocalMachine
        static public void DeleteRegistryValue(RegistryHive hive, string sRegPath, string sKeyName)
        {
            RegistryKey oRegistryKey = null;
            try
            {
                // Unlike the other methods, sRegPath and sKeyName are not defaulted from null
                // here.
                oRegistryKey = RegistryRoot(hive).OpenSubKey(sRegPath, true);
                if (oRegistryKey == null)
                {
                    UTrace.TraceOut.Info("{0}", new Object[] { "Fail to open registry key " + hive.ToString() + "\\" + sRegPath });
                    return;
                }
                // A value that does not exist is not an error.
                oRegistryKey.DeleteValue(sKeyName, false);
                oRegistryKey.Close();
            }
            catch (System.Security.SecurityException e)
            {
                UTrace.TraceOut.Error(e);
                if (oRegistryKey != null)
                    oRegistryKey.Close();
            }
        }


        // Helper function to convert array of uint to array of byte for registry value
        static public byte[] GetBytes(UInt32[] valueArray)
        {
            // Each UInt32 takes four bytes in BitConverter's machine byte order, so { 1, 2 }
            // becomes eight bytes, which are 01 00 00 00 02 00 00 00 on little-endian machines.
            byte[] newArray = new byte[valueArray.Length * sizeof(UInt32)];
            int newArrayIndex = 0;
            for (int index = 0; index < valueArray.Length; index++)
            {
                byte[] bytes = BitConverter.GetBytes(valueArray[index]);
                bytes.CopyTo(newArray, newArrayIndex);
                newArrayIndex += bytes.Length;
            }
            return newArray;
        }

        // Helper function to convert array of byte from registry value to array of uint
        static public UInt32[] GetUint32s(byte[] valueArray)
        {
            int index = 0;
            // Integer division drops trailing bytes that do not fill a whole UInt32, so a 10-byte
            // array gives two values and its last two bytes are ignored; a null array throws.
            UInt32[] newArray = new UInt32[valueArray.Length / sizeof(UInt32)];
            for (; index < newArray.Length; index++)
            {
                newArray[index] = BitConverter.ToUInt32(valueArray, index * sizeof(UInt32));
            }
            return newArray;
        }


        // prefix registry path with it's root eg USER HKEY_LOCAL_MACHINE, etc for trace messages
        static private string RegistryPath(RegistryHive hive, string sRegPath)
        {
            if (sRegPath == null)
                sRegPath = "";
            // Only a leading backslash is added, so "Soft\App" under LocalMachine traces as
            // HKEY_LOCAL_MACHINE\Soft\App.
            if (sRegPath.Length > 0 && sRegPath[0] != '\\')
                sRegPath = '\\' + sRegPath;
            return RegistryRoot(hive).Name + sRegPath;
        }

        // prefix registry path with it's root eg USER HKEY_LOCAL_MACHINE, etc for trace messages
        static public string RegistryPath(RegistryHive hive, string sRegPath, string sKeyName)
        {
            if (sRegPath == null)
                sRegPath = "";
            if (sKeyName == null)
                sKeyName = "";

            // Ensure no trailing backslash
            if (sRegPath.Length > 0)
            {
                if (sRegPath[0] != '\\')
                    sRegPath = '\\' + sRegPath;
                // Strips one trailing backslash so the value name joins with a single separator,
                // e.g. "Soft\App\" plus "Size" gives HKEY_LOCAL_MACHINE\Soft\App\Size.
                if (sRegPath[sRegPath.Length - 1] == '\\')
                    sRegPath = sRegPath.Remove(sRegPath.Length - 1);
            }
            // An empty value name adds nothing, so the default value of a key traces as just the
            // key path.
            if (sKeyName.Length > 0 && sKeyName[0] != '\\')
                sKeyName = '\\' + sKeyName;

            return RegistryRoot(hive).Name + sRegPath + sKeyName;
        }
        #endregion

    }
}
