/*
 * Joins the pairs into a form-encoded string, escaping each key and value with
 * Uri.EscapeDataString; a null dictionary gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ValleLia.Tools{
	public partial class RebroCloudCommand{
		/// <summary>POSTの本文 "key1=value1&amp;key2=value2"（キーと値はURLエンコード）</summary>
		static string CreateQueryString(Dictionary<string, string> @params){
			StringBuilder query = new StringBuilder();
			if(@params != null){
				foreach(KeyValuePair<string, string> pair in @params){
					if(query.Length > 0) query.Append('&');
					// A null value is sent as an empty string, e.g. key "a" with value null gives
					// "a=".
					query.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
				}
			}
			return query.ToString();
		}
	}
}
