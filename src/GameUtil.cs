/*
 * Static helpers for three jobs: short money-style number formatting with K, M, B, T and
 * two-letter suffixes; a RectTransform's rect in world space; and synchronous reading of
 * StreamingAssets text files, which GameConfig loads its tables through.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
public class GameUtil
{
    public static string FormatNumber(double v, bool canFloat = false)
    {
        bool isNegtive = false;
        if (v < 0)
        {
            isNegtive = true;
            v = Math.Abs(v);
        }
        // K: 千, M: 百万, B: 十亿, T: 万亿, AA: 千万亿
        string showV = "";
        if (v < 10000)
        {
            // Below 10000 the full value is shown with group separators, with two decimals only
            // when canFloat is set.
            showV = v.ToString(canFloat ? "N2" : "N0");
            showV = TrimEndZeros(showV);
        }
        else
        {
            // Example: 1,234,567 gives (int)6.09 = 6 and 6 / 3 = 2, then "1.23" plus "M". 12,500
            // gives "12.50", trimmed to "12.5K". The cast happens before the division, so it is
            // integer division.
            var postfixNumber = (int)Math.Log10(v) / 3; // K: 1, M: 2, B: 3, T: 4, AA: 5, AB: 6
            showV = TrimEndZeros((v / Math.Pow(10, postfixNumber * 3)).ToString("N2")) + GetPostfix(postfixNumber);
        }
        return (isNegtive ? "-" : "") + showV;
    }
    /// <summary>
    /// Drops ".00" entirely, otherwise one trailing zero after a decimal point, so "1.50" becomes
    /// "1.5".
    /// </summary>
    private static string TrimEndZeros(string str)
    {
        if (str.EndsWith(".00", StringComparison.Ordinal))
        {
            return str.Substring(0, str.Length - 3);
        }
        else if (str.Contains(".") && str.EndsWith("0", StringComparison.Ordinal))
        {
            return str.Substring(0, str.Length - 1);
        }
        return str;
    }

    private static string GetPostfix(int triCount)
    {
        switch (triCount)
        {
            case 0:
                return "";
            case 1:
                return "K";
            case 2:
                return "M";
            case 3:
                return "B";
            case 4:
                return "T";
            default:
                // From 5 on, two letters count up from "AA": 5 gives AA, 6 gives AB, and 31 gives
                // BA.
                var triAboutToT = triCount - 5;
                var aCount = triAboutToT / 26;
                var bCount = triAboutToT % 26;
                var asciiCodeA = Asc("A");
                return Chr(asciiCodeA + aCount) + Chr(asciiCodeA + bCount);
        }
    }

    #region ASCII Code
    private static int Asc(string character)
    {
        if (character.Length == 1)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(character)[0];
        }
        else
        {
            throw new Exception("Character is not valid.");
        }
    }

    private static string Chr(int asciiCode)
    {
        if (asciiCode >= 0 && asciiCode <= 255)
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] byteArray = new byte[] { (byte)asciiCode };
            return asciiEncoding.GetString(byteArray);
        }
        else
        {
            throw new Exception("ASCII Code is not valid.");
        }
    }
    #endregion

    public static Rect GetWorldSapceRect(RectTransform rt)
    {
        Rect rect = rt.rect;
        // The bottom-left corner goes through TransformPoint and the size through TransformVector,
        // which applies scale and rotation but not translation.
        Vector3 min = rt.TransformPoint(new Vector3(rect.x, rect.y));
        Vector3 vector = rt.TransformVector(new Vector3(rect.width, rect.height));
        rect = new Rect(min.x, min.y, vector.x, vector.y);// 转换（位置x，y， 大小x，y）
        return rect;
    }
    public static string ReadAllText(string filename)
    {
        var filepath = System.IO.Path.Combine(Application.streamingAssetsPath, filename);
        // On Android, StreamingAssets sit inside the compressed package, so File IO cannot read
        // them. The loop spins until the request is done, which makes the call synchronous, and an
        // error returns null.
        if (Application.platform == RuntimePlatform.Android)
        {
            using UnityWebRequest req = UnityWebRequest.Get(filepath);
            var async = req.SendWebRequest();
            while (!async.isDone) ;
            if (req.isNetworkError || req.isHttpError)
            {//读取出错
                return null;
            }
            else
            {//读取数据
                return req.downloadHandler.text;
            }
        }
        else
        {
            return System.IO.File.ReadAllText(filepath);
        }
    }
}
