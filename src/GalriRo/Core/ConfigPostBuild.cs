/*
 * Holds a single integer constant, zero, named as a post-build priority.
 */
using UnityEngine;
namespace GalriRo.Core
{
	public static class ConfigPostBuild
	{
		public const int PostBuildPriority = 0;
	}
}
