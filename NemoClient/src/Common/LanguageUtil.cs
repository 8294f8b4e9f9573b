/*
 * Builds relative paths and URIs for three localized XAML string resources by putting a language
 * code into a fixed path pattern. Each Get...Path method formats its own pattern with the given
 * code. The matching Get...Uri method wraps that same result in a relative Uri, so the path and
 * the URI for a language always agree.
 */
using System;

namespace NemoClient.Common
{
    public class LanguageUtil
    {
        /// <summary>
        /// Each pattern has one {0} slot for the code, and the zh- prefix stays as written: with
        /// LanguageEn, GetDefaultStringPath gives ..\Resources\string\string.zh-EN.xaml.
        /// </summary>
        private const string DefaultStringPath = @"..\Resources\string\string.zh-{0}.xaml";
        private const string CountryCodePath = @"..\Resources\string\CountryCode.zh-{0}.xaml";
        private const string AppBasicPath = @"..\Resources\string\AppBasic.zh-{0}.xaml";




        public const string LanguageEn = "EN";
        public const string LanguageZhCn = "CN";
        public const string LanguageZhTw = "TW";

        public static string GetDefaultStringPath(string language)
        {
            return string.Format(LanguageUtil.DefaultStringPath, language);
        }
        public static Uri GetDefaultStringUri(string language)
        {
            return new Uri(LanguageUtil.GetDefaultStringPath(language), UriKind.Relative);
        }

        public static string GetCountryCodePath(string language)
        {
            return string.Format(LanguageUtil.CountryCodePath, language);
        }
        public static Uri GetCountryCodeUri(string language)
        {
            return new Uri(LanguageUtil.GetCountryCodePath(language), UriKind.Relative);
        }

        public static string GetAppBasicPath(string language)
        {
            return string.Format(LanguageUtil.AppBasicPath, language);
        }
        public static Uri GetAppBasicUri(string language)
        {
            return new Uri(LanguageUtil.GetAppBasicPath(language), UriKind.Relative);
        }
    }
}
