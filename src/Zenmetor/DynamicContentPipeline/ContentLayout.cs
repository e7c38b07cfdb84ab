/*
 * Builds content URLs by joining base URLs with a platform directory, sometimes a build-tag
 * directory, and a fixed file or folder name. The static Create methods map each base URL to one
 * result. The instance Get methods apply them to the base URLs and index name given to the
 * constructor. The platform directory comes from the running platform unless the static setter
 * overrides it, and that override affects every caller.
 */
using System.Linq;
using System;
using UnityEngine;
using Zenmetor.UnityBuildSystem;

namespace Zenmetor.DynamicContentPipeline
{
	public class ContentLayout
	{
		/// <summary>
		/// Null means the platform directory is detected from Application.platform.
		/// </summary>
		private static string overridenPlatformDirectory;

		private string[] baseUrls;
		private string assetBundlesIndexName;

		public ContentLayout(string baseUrl) : this(baseUrl, null)
		{}

		public ContentLayout(string[] baseUrls) : this(baseUrls, null)
		{}

		public ContentLayout(string baseUrl, string assetBundlesIndexName) : this(new string[]{baseUrl}, assetBundlesIndexName)
		{}

		public ContentLayout(string[] baseUrls, string assetBundlesIndexName)
		{
			// A null array becomes empty, so the instance methods return empty arrays rather than
			// null.
			this.baseUrls = baseUrls ?? new string[0];
			this.assetBundlesIndexName = assetBundlesIndexName;
		}

		public static string Concat(string baseUrl, params string[] subdirectoryNames)
		{
			return Concat(new[]{baseUrl}, subdirectoryNames)[0];
		}

		public static string[] Concat(string[] baseUrls, params string[] subdirectoryNames)
		{
			string[] results = null;

			if(baseUrls != null)
			{
				string tail = String.Empty;

				if(subdirectoryNames != null && subdirectoryNames.Length > 0)
				{
					System.Text.StringBuilder tailBuilder = new System.Text.StringBuilder();

					foreach(string directory in subdirectoryNames)
					{
						if(directory != null)
						{
							tailBuilder.Append('/');
							tailBuilder.Append(directory.TrimEnd('/'));
						}
					}

					tail = tailBuilder.ToString();
				}

				results = new string[baseUrls.Length];

				for(int i = 0; i < baseUrls.Length; i++)
				{
					results[i] = (baseUrls[i] ?? String.Empty).TrimEnd('/') + tail;
				}
			}

			return results;
		}

		public static string[] CreateUrlToForcedUpdate(params string[] baseUrls)
		{
			string[] results = null;

			if(baseUrls != null)
			{
				results = new string[baseUrls.Length];

				for(int i = 0; i < baseUrls.Length; i++)
				{
					// Forced update sits directly under the platform directory, with no build-tag
					// directory.
					results[i] = ContentLayout.Concat(baseUrls[i], platformDirectory, "ForcedUpdate.xml");
				}
			}

			return results;
		}

		public static string[] CreateUrlToABTesting(params string[] baseUrls)
		{
			string[] results = null;

			if(baseUrls != null)
			{
				results = new string[baseUrls.Length];

				for(int i = 0; i < baseUrls.Length; i++)
				{
					results[i] = ContentLayout.Concat(baseUrls[i], platformDirectory, buildTagDirectory, "ABTesting.xml");
				}
			}

			return results;
		}

		public static string[] CreateUrlToAssetBundlesByDefault(string assetBundlesIndexName, params string[] baseUrls)
		{
			string[] results = null;

			// A null or empty index name makes the result null, not an empty array.
			if(!String.IsNullOrEmpty(assetBundlesIndexName) && baseUrls != null)
			{
				results = new string[baseUrls.Length];
				
				for(int i = 0; i < baseUrls.Length; i++)
				{
					results[i] = ContentLayout.Concat(baseUrls[i], platformDirectory, buildTagDirectory, "AssetBundles", assetBundlesIndexName);
				}
			}

			return results;
		}

		public static string platformDirectory
		{
			get
			{
				if(overridenPlatformDirectory != null)
				{
					return overridenPlatformDirectory;
				}

				string directory = string.Empty;
				// Platforms not listed here, such as the editor, give an empty string. Concat
				// still adds '/' for an empty segment, so the result looks like
				// "base//ForcedUpdate.xml".
				switch(Application.platform)
				{
					case RuntimePlatform.Android:
					    directory = "android";
					    break;
					case RuntimePlatform.IPhonePlayer:
				    	directory = "ios";
						break;
					case RuntimePlatform.OSXPlayer:
					    directory = "mac";
					    break;
					case RuntimePlatform.WindowsPlayer:
					    directory = "win";
					    break;
				}

				return directory;
			}
			set
			{
				overridenPlatformDirectory = value;
			}
		}

		public static string buildTagDirectory
		{
			get
			{
				return BuildInfo.buildTag;
			}
		}

		/// <summary>
		/// Adds the segments to every base URL given to the constructor, in the same order.
		/// </summary>
		public string[] Append(params string[] subdirectoryNames)
		{
			return Concat(baseUrls, subdirectoryNames);
		}

		public string[] GetUrlToForcedUpdate()
		{
			return CreateUrlToForcedUpdate(baseUrls);
		}

		public string[] GetUrlToABTesting()
		{
			return CreateUrlToABTesting(baseUrls);
		}

		public string[] GetUrlToAssetBundlesByDefault()
		{
			return CreateUrlToAssetBundlesByDefault(assetBundlesIndexName, baseUrls);
		}
	}
}
