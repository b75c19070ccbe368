/*
 * JSON model for app release details, with Newtonsoft mapping camelCase keys to properties;
 * IsRequiredToUpdate is false when its key is absent.
 */
using Newtonsoft.Json;
using System;
namespace IPatient.Models.AppInfo
{
	public class AppInformationDetail
	{
		[JsonProperty("os")]
		public string Os { get; set; }
		[JsonProperty("version")]
		public string Version { get; set; }
		[JsonProperty("build")]
		public string Build { get; set; }
		[JsonProperty("downloadUrl")]
		public string DownloadUrl { get; set; }
		[JsonProperty("isRequiredToUpdate")]
		public bool IsRequiredToUpdate { get; set; }
	}
}
