/*
 * Builds a signed, RSA-encrypted authentication string for outgoing HTTP requests. createHeaders
 * adds a nonce and a timestamp to the caller's parameters and joins them in sorted key order
 * through getSign. It signs that text with hmacSha1, keyed by the app key plus the token key when
 * one exists, and encrypts the signature bundle with RSAFuction. Token data comes from
 * UserHelper's in-memory values first and from the saved user file otherwise. Timestamps follow
 * the local UTC clock until InitServerTime's coroutine records a server time, and ResetServerTime
 * goes back to the local clock; the server-time fields are read and written under s_SyncObj.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using MinoLix.Tool;
using MinoLix.Utility;

namespace MinoLix.Impl
{
    public static class HttpHeader
    {
        /// <summary>
        /// Sent in clear in the result as the version field; it is not part of the signed text.
        /// </summary>
        public const string APIVERSION = "0.1";
        /// <summary>
        /// Sent in clear as the appid field; it is not part of the signed text.
        /// </summary>
        public const string APPID = "<APP_ID>";
        /// <summary>
        /// Used only as the HMAC key, alone or followed by the token key; createHeaders never puts
        /// it into the output.
        /// </summary>
        public const string APPKEY = "<APP_KEY>";

        /// <summary>
        /// 服务器的公钥 (the public key of the server stand-in, whose private key is in
        /// stubs/server/data/rsa_private.xml)
        /// </summary>
        public const string RSAPUBLICKEY = "-----BEGIN PUBLIC KEY-----MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCj0dzuaRm7XEoKDokR9UYP8M94JC/iPCuz10Dr5oYYI3Pwn9MjdiDnZDNZkxJ4HInev7sInCxMnqMYYUoMNIb6P2tqTV+YK/APLrzDzBXVyVZ/DvBiKFT17pl0ho0qTB5ARk/7RZDQ3hQNzJbdl/Vw9aCMRR51IO1QPU9hYtDUSQIDAQAB-----END PUBLIC KEY-----";

        /// <summary>
        /// 根据输入的参数加密返回相对应的HTTPHEADER
        /// </summary>
        /// <param name="HttpDic"></param>
        /// <returns></returns>
        public static string createHeaders(Dictionary<string, string> HttpDic)
        {
            // Nonce and timestamp are written into the caller's dictionary, replacing any existing
            // entries of those names, so they become part of the signed text and the caller still
            // sees them afterwards.
            string myNonce = getNonce();
            string myTime = getTimeStamp().Trim();
            HttpDic["nonce"] = myNonce;
            HttpDic["timestamp"] = myTime;

            // Keys are sorted with List.Sort, so the result is "a=1&b=2&nonce=...&timestamp=..."
            // with no URL encoding of keys or values.
            string sign = getSign(HttpDic);

            string token = "";
            string tokenKey = "";
            // The in-memory pair is used only when both values are non-empty. If either is empty,
            // both come from the saved user file instead, and they stay empty when no file exists.
            string tempToken = Sington<UserHelper>.Instance().GetToken();
            string tempTokenKey = Sington<UserHelper>.Instance().GetTokenKey();
            if (tempToken != "" && tempTokenKey != "")
            {
                token = tempToken;
                tokenKey = tempTokenKey;
            }
            else
            {
                bool bUserFile = Sington<UserHelper>.Instance().IsUserFileExist();
                if (bUserFile)
                {
                    Dictionary<string, DataVariant> userInfo = Sington<UserHelper>.Instance().ReadUserinfo();

                    // The user file must hold both token and tokenkey entries, because a missing
                    // key makes the dictionary indexer throw.
                    token = (string)userInfo["token"];
                    tokenKey = (string)userInfo["tokenkey"];
                }
            }

            string hashsign = "";
            string newstr = "";
            // With a token key, the HMAC key is APPKEY followed by the token key, and the token
            // key travels inside the encrypted part. For example, APPKEY "k" and tokenKey "t" give
            // the key "kt". Without a token key, APPKEY alone signs.
            if (tokenKey != "")
            {
                hashsign = hmacSha1(sign, APPKEY + tokenKey);
                newstr = "nonce=" + myNonce + "&sign=" + hashsign + "&timestamp=" + myTime + "&token_key=" + tokenKey;
            }
            else
            {
                hashsign = hmacSha1(sign, APPKEY);
                newstr = "nonce=" + myNonce + "&sign=" + hashsign + "&timestamp=" + myTime;
            }
            // The token, when known, is sent outside the encrypted part. The secret carries only
            // the nonce, signature, timestamp and token key, giving
            // appid=...&version=0.1&token=...&secret=<Base64>.
            if (token != "")
            {
                newstr = "appid=" + APPID + "&version=" + APIVERSION + "&token=" + token + "&secret=" + RSAFuction(newstr);
            }
            else
            {
                newstr = "appid=" + APPID + "&version=" + APIVERSION + "&secret=" + RSAFuction(newstr);
            }
            return newstr;
        }

        /// <summary>
        /// 获得待加密字符串
        /// </summary>
        /// <param name="HttpDic"></param>
        /// <returns></returns>
        static string getSign(Dictionary<string, string> HttpDic)
        {
            // Values are appended exactly as stored, without encoding, and the joining follows the
            // sorted key order from sortBychar.
            List<string> sortList = sortBychar(HttpDic);
            string temp = "";
            for (int i = 0; i < sortList.Count; i++)
            {
                if (temp == "")
                {
                    temp += sortList[i] + "=" + HttpDic[sortList[i]];
                }
                else
                {
                    temp += "&" + sortList[i] + "=" + HttpDic[sortList[i]];
                }
            }

            return temp;
        }

        /// <summary>
        /// 加密sign
        /// </summary>
        /// <param name="encryptText">待加密字符串</param>
        /// <param name="encryptKey">key</param>
        /// <returns></returns>
        public static string hmacSha1(string encryptText, string encryptKey)
        {
            // The key and the text are both UTF-8 encoded, and the 20-byte HMAC-SHA1 result is
            // returned as 40 lowercase hex characters.
            var hash = new HMACSHA1(Encoding.UTF8.GetBytes(encryptKey)).ComputeHash(Encoding.UTF8.GetBytes(encryptText));
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var oneByte in hash)
            {
                stringBuilder.AppendFormat("{0:x2}", oneByte);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// 获取key排序
        /// </summary>
        /// <param name="sortDic"></param>
        /// <returns></returns>
        private static List<string> sortBychar(Dictionary<string, string> sortDic)
        {
            List<string> tempList = new List<string>();
            foreach (string key in sortDic.Keys)
            {
                tempList.Add(key);
            }
            // Sort with no comparer uses the default culture-sensitive string comparison, not
            // ordinal order.
            tempList.Sort();
            return tempList;
        }

        static object s_SyncObj = new object();
        /// <summary>
        /// Server Unix time in seconds, stored by GetServerTimeAsync. A value of 0 means no server
        /// time is known and the local clock is used.
        /// </summary>
        static long s_lBaseServerTime = 0;
        /// <summary>
        /// Local UTC time at the moment s_lBaseServerTime was stored, so the server time can be
        /// advanced by the seconds elapsed since then.
        /// </summary>
        private static DateTime s_BaseSystemTime;

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        private static string getTimeStamp()
        {
            lock (s_SyncObj)//在正式环境中确保时间是准的
            {
                if (s_lBaseServerTime == 0)
                {
                    // Local Unix seconds, truncated toward zero by the cast.
                    TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    long returnstr = (long)ts.TotalSeconds;
                    return returnstr.ToString();
                }
                else
                {
                    // The cast truncates the elapsed seconds before the base is added. For
                    // example, a base of 1000 read 5.7 s later gives 5 + 1000 = 1005.
                    long returnstr = (long)(DateTime.UtcNow - s_BaseSystemTime).TotalSeconds + s_lBaseServerTime;
                    return returnstr.ToString();
                }
            }
        }

        public static void ResetServerTime()
        {
            // Any pending server-time fetch is force-finished and dropped before the base is
            // cleared, so the next timestamp comes from the local clock.
            if (null != s_TimeGetter)
            {
                s_TimeGetter.ForceFinish("Reset");
                s_TimeGetter = null;
            }
            lock (s_SyncObj)
            {
                s_lBaseServerTime = 0;
            }
        }

        //获取服务器时间
        public static void InitServerTime()
        {
            // The fetch runs as a coroutine on the SystemManager component, so timestamps stay
            // local until it completes. Calling this again replaces s_TimeGetter with a new fetch.
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(GetServerTimeAsync());
        }
        private static ServerTimeGetter s_TimeGetter = null;
        static IEnumerator GetServerTimeAsync()
        {
            s_TimeGetter = ServerTimeGetter.CreateAsync();
            yield return new MinoLix.Net.AsyncNetOp(s_TimeGetter);
            if (!string.IsNullOrEmpty(s_TimeGetter.GetTime()))
            {
                lock (s_SyncObj)
                {
                    // Int64.Parse throws on non-numeric text before anything is assigned, which
                    // leaves the previous base unchanged.
                    s_lBaseServerTime = Int64.Parse(s_TimeGetter.GetTime());
                    s_BaseSystemTime = DateTime.UtcNow;
                }
            }
            else
            {
                //获取服务器失败就使用客户端愿意
                lock (s_SyncObj)
                {
                    // An empty reply returns timestamps to the local clock, even if an earlier
                    // fetch had succeeded.
                    s_lBaseServerTime = 0;
                }
            }
        }

        /// <summary>
        /// 获取随机数
        /// </summary>
        /// <returns></returns>
        private static uint s_nonce = 0u;
        private static string getNonce()
        {
            // Returns the counter's value before the increment, as lowercase hex padded to six
            // digits. For example, s_nonce 10 gives "00000a" and leaves 11. Once the hex form is
            // longer than six digits (at 0x1000000), the counter restarts at 0, so nonces repeat
            // after 16777216 calls.
            string rValue = s_nonce.ToString("x");
            if (rValue.Length > 6)
            {
                Debug.Log("nonce 过长,重新计数");
                s_nonce = 0;
                rValue = s_nonce.ToString("x");
            }
            ++s_nonce;
            return rValue.PadLeft(6, '0');
        }

        /// <summary>
        /// 使用RSA加密
        /// </summary>
        /// <param name="_keyPair"></param>
        /// <returns></returns>
        public static string RSAFuction(string _keyPair)
        {

            // The converted key is handed to FromXmlString, so startChange must return the key in
            // .NET XML form; the conversion runs again on every call.
            string publickey = MinoLix.Net.opensslkey.startChange(RSAPUBLICKEY);
            return RSAEncrypt(publickey, _keyPair);

        }

        public static string RSAEncrypt(string publickey, string content)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.FromXmlString(publickey);
            byte[] bytes = new UTF8Encoding().GetBytes(content);
            // Passing false selects PKCS#1 v1.5 padding. The padding is random, so the same input
            // yields a different Base64 string each time, and input longer than one RSA block for
            // this key makes Encrypt throw.
            byte[] bytes2 = provider.Encrypt(bytes, false);
            return Convert.ToBase64String(bytes2);
        }
    }
}
