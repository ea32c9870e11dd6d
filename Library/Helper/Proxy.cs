using Jalnolin.EA20.Storage.USB.Transfer.Library.Tools;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Helper
{
    /// <summary>The proxy settings of the common ini's [PROXY] section.</summary>
    public class Proxy
    {
        public enum KIND_OF_PROXY { NONE, PROXY_DEFAULT, PROXY_SERVER, NETWORK }

        public KIND_OF_PROXY KindOfProxy { get; private set; }

        public string Host { get; private set; }

        public string Port { get; private set; }

        public string User { get; private set; }

        public string Password { get; private set; }

        /// <summary>The common ini the settings came from; the network helpers read their URLs there.</summary>
        internal string IniFileCommon { get; private set; }

        /// <summary>
        /// UseDefaultProxy=True gives PROXY_DEFAULT, else UseProxy=True gives PROXY_SERVER, else a
        /// User gives NETWORK (credentials for the server), else NONE.
        /// </summary>
        public static Proxy Get(string iniFileCommon)
        {
            Proxy proxy = new Proxy
            {
                IniFileCommon = iniFileCommon,
                Host = IniFile.ReadFromIni(iniFileCommon, IniFile.INI_SECTION.PROXY, "Host", string.Empty),
                Port = IniFile.ReadFromIni(iniFileCommon, IniFile.INI_SECTION.PROXY, "Port", string.Empty),
                User = IniFile.ReadFromIni(iniFileCommon, IniFile.INI_SECTION.PROXY, "User", string.Empty),
                Password = IniFile.ReadFromIni(iniFileCommon, IniFile.INI_SECTION.PROXY, "Pwd", string.Empty)
            };

            if (new IniFile.IniFileBoolean(iniFileCommon, IniFile.INI_SECTION.PROXY, "UseDefaultProxy").Value)
            {
                proxy.KindOfProxy = KIND_OF_PROXY.PROXY_DEFAULT;
            }
            else if (new IniFile.IniFileBoolean(iniFileCommon, IniFile.INI_SECTION.PROXY, "UseProxy").Value)
            {
                proxy.KindOfProxy = KIND_OF_PROXY.PROXY_SERVER;
            }
            else if (!string.IsNullOrEmpty(proxy.User))
            {
                proxy.KindOfProxy = KIND_OF_PROXY.NETWORK;
            }
            else
            {
                proxy.KindOfProxy = KIND_OF_PROXY.NONE;
            }
            return proxy;
        }
    }
}
