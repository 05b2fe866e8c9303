using System;
using System.Collections.Generic;
using System.Resources;
using System.Text.RegularExpressions;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO.Compression;

/// <summary>
/// This namespace is for shell-related classes (including the Glob class)
/// </summary>
namespace Cyberen.ShellTools
{
	/// <summary>
	/// This class implements file globbing
	/// </summary>
	public static class Glob {
		/// <summary>
		/// Checks if a given string matches a given pattern using unix/windows matching signs.
		/// Known tokens: * - match 0 or more characters
		///               ? - match a single character
		/// </summary>
		/// <param name="value">The string to match</param>
		/// <param name="pattern">The pattern to match with</param>
		/// <returns>True if the string matches the pattern or false</returns>
		public static bool IsMatch(string value, string pattern) {
			// Figure out what platform we're on...
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
				// Windows: Always use case insensitivity
				return IsMatch(value, pattern, true);
			} else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ||
			      RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
				// Linux/MacOS: Always use case sensitivity
				return IsMatch(value, pattern, false);
			} else {
				// Unknown: Best effort: Use the traditional windows style
				return IsMatch(value, pattern, true);
			}
		}

		/// <summary>
		/// Checks if a given string matches a given pattern using unix/windows matching signs.
		/// Known tokens: * - match 0 or more characters
		///               ? - match a single character
		/// </summary>
		/// <param name="value">The string to match</param>
		/// <param name="pattern">The pattern to match with</param>
		/// <param name="ignore_case">Use case insensitive mode</param>
		/// <returns>True if the string matches the pattern or false</returns>
		public static bool IsMatch(string value, string pattern, bool ignore_case) {
			// Counts how many value characters the fixed part of the pattern has used so far. The
			// loop header sets it to i after each step, so a pattern with no '*' matches only when
			// it ends exactly at the end of the value. For example, "ab" against "a?" gives
			// matched=2 and true, while "a" against "a?" gives matched=2 against length 1 and
			// false.
			int matched = 0;
			// Loop through the given pattern, so we can consume matching characters in the value string (starting by
			//   the first character)
			for (int i=0; i<pattern.Length; i++, matched=i) {
				// Before any '*' is reached, pattern index i and value index i refer to the same
				// position, because '?' and plain characters each use exactly one value character.
				switch (pattern[i]) {
					// If the pattern contains a single character match token, just ignore it, as it will always match
					//   (which will increase the 'matched' counter at the top of the loop).
					case '?': break;
					// A multi-character match token is specified, this means we have to use recursion to look into all
					//   the possible match descriptions that this wildcard can hold
					case '*':
						// Start with the maximum amount of characters consumed by the wildcard, then decrease this
						//   number by one until the wildcard is fully consumed
						for (int consume=value.Length; consume>=i; consume--) {
							// ..and check if the rest of the pattern, from the position right after the wildcard,
							//   matches the rest of the value string..
							if (
								   IsMatch(
									   value.Substring(consume),
									   pattern.Substring(i + 1),
									   ignore_case
								   )
							   ) {
								// If this iteration matches the wildcard against the value, return it as we
								//   found a matching pattern.
								return true;
							}
						}
						// None of the wildcard lengths matched the pattern - return false
						return false;
					// Otherwise we're dealing with a normal character that we simply have to compare against
					//   the current value character at the index of the i variable.
					default:
						// Check if the string has already run out of characters, or a character doesn't match
						//   (dependent on our case sensitivity behaviour)
						if (value.Length <= i || (
							ignore_case && char.ToUpper(pattern[i]) != char.ToUpper(value[i]) ||
							!ignore_case && pattern[i] != value[i]
						)) {
							// If either of the issues occur, return false, as we found a mismatch
							return false;
						}
						// No issues were found, we simply continue the loop
						break;
				}
			}
			// Return true if we've reached the end of the string, otherwise there might be too much of the
			//   string left for matching.
			return value.Length == matched;
		}

		/// <summary>
		/// Get a list of files that match a given pattern from a given directory
		/// </summary>
		/// <param name="current">The directory to search in</param>
		/// <param name="segments">The pattern to search for</param>
		/// <param name="ignore_case">Should we ignore the case of the passed pattern? (passed to the IsMatch method)</param>
		/// <returns>An array of files that matched the given pattern</returns>
		private static FileInfo[] GetFiles(DirectoryInfo current, string[] segments, bool ignore_case) {
			// Check if we have any more segments in our path
			if (segments.Length == 0) {
				// There are no more segments, meaning that we have arrived at the destination directory:
				//   return an empty array
				return new FileInfo[] {};
			}
			// Check if the next segment is empty, or a single dot
			if (String.IsNullOrEmpty(segments[0]) || segments[0] == ".") {
				// Either way is used for the current directory, so we just ignore it in our globbing
				return GetFiles(current, segments.Skip(1).ToArray(), ignore_case);
			}
			// Two dots are used for the parent directory, navigate upwards
			if (segments[0] == "..") {
				// We can currently not navigate any further upwards, we can therefore only handle this scenario when
				//   the parent is not null.
				if (current.Parent != null) {
					// Update the current directory
					current = current.Parent;
				}
				// Continue with the parent segment
				return GetFiles(current, segments.Skip(1).ToArray(), ignore_case);
			}
			// If we have a destination node in our path
			if (segments.Length == 1) {
				// Find all files that match the given pattern in our current directory
				List<FileInfo> list = new List<FileInfo>();
				// Only UnauthorizedAccessException is caught here. Any other IO error from
				// GetFiles still propagates to the caller.
				try {
					// Loop through all files in the current directory
					foreach (FileInfo file in current.GetFiles()) {
						// Check if the file fits the final pattern segment
						if (IsMatch(file.Name, segments[0], ignore_case)) {
							// Matching is done only against the file name, so the pattern segment
							// must not contain a separator.
							list.Add(file);
						}
					}
				} catch (UnauthorizedAccessException) {
					// Cannot access directory - just skip it
				}
				// Return the list of files as an array
				return list.ToArray();
			} else {
				// Find all directories that match the given pattern in our current directory
				List<FileInfo> list = new List<FileInfo>();
				try {
					// Loop through all directories in the current directory
					foreach (DirectoryInfo directory in current.GetDirectories()) {
						// Check if the directory fits the current pattern segment
						if (IsMatch(directory.Name, segments[0], ignore_case)) {
							// Every matching directory is searched in turn, so a '*' segment can
							// return files from several subfolders. The results are appended in
							// the order GetDirectories returns them.
							list.AddRange(GetFiles(directory, segments.Skip(1).ToArray(), ignore_case));
						}
					}
				} catch (UnauthorizedAccessException) {
					// Cannot access directory - just skip it
				}
				// Return the list of files as an array
				return list.ToArray();
			}
		}

		/// <summary>
		/// Find a collection of files that match a given pattern
		/// </summary>
		/// <param name="pattern">The pattern to use for globbing</param>
		/// <param name="ignore_case">Use case insensitive glob</param>
		/// <returns>An array of files that match the given pattern</returns>
		public static FileInfo[] GetFiles(string pattern, bool ignore_case) {
			// Cut the provided pattern into pieces
			string[] segments = pathSplitter.Split(pattern);
			// Get the directory where we have to start our globbing
			DirectoryInfo dir;
			// Check if the path is rooted
			if (Path.IsPathRooted(pattern)) {
				// The first path segment must be the root so remove it
				dir = new DirectoryInfo(Path.GetPathRoot(pattern));
				// Drops the piece that stands for the root. For "C:\x\*.txt" that piece is "C:".
				// For "/x" it is the empty piece before the leading separator.
				segments = segments.Skip(1).ToArray();
			} else {
				// Get the current working directory
				dir = new DirectoryInfo(Directory.GetCurrentDirectory());
			}
			// Start our globbing
			return GetFiles(dir, segments, ignore_case);
		}

		/// <summary>
		/// Find a collection of files that match a given pattern
		/// (As this method doesn't have the ignore_case parameter, the value for it is
		///  inferred from running platform)
		/// </summary>
		/// <param name="pattern">The pattern to use for globbing</param>
		/// <returns>An array of files that match the given pattern</returns>
		public static FileInfo[] GetFiles(string pattern) {
			// Figure out what platform we're on...
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
				// Windows: Always use case insensitivity
				return GetFiles(pattern, true);
			} else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ||
			      RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
				// Linux/MacOS: Always use case sensitivity
				return GetFiles(pattern, false);
			} else {
				// Unknown: Best effort: Use the traditional windows style
				return GetFiles(pattern, true);
			}
		}

		/// <summary>
		/// Get a list of directories that match a given pattern from a given directory
		/// </summary>
		/// <param name="current">The directory to search in</param>
		/// <param name="segments">The patern to search for</param>
		/// <param name="ignore_case">Should we ignore the case of the passed pattern? (passed to the IsMatch method)</param>
		/// <returns>An array of directories that matched the given pattern</returns>
		private static DirectoryInfo[] GetDirectories(DirectoryInfo current, string[] segments, bool ignore_case) {
			// Check if we have any more segments in our path
			if (segments.Length == 0) {
				// There are no more segments, meaning that we have arrived at the destination directory:
				//   return an array with only this directory
				return new DirectoryInfo[] {current};
			}
			// Check if the next segment is empty, or a single dot
			if (String.IsNullOrEmpty(segments[0]) || segments[0] == ".") {
				// Either way is used for the current directory, so we just ignore it in our globbing
				return GetDirectories(current, segments.Skip(1).ToArray(), ignore_case);
			}
			// Two dots are used for the parent directory, navigate upwards
			if (segments[0] == "..") {
				// We can currently not navigate any further upwards, we can therefore only handle this scenario when
				//   the parent is not null.
				if (current.Parent != null) {
					// Update the current directory
					current = current.Parent;
				}
				// Continue with the parent segment
				return GetDirectories(current, segments.Skip(1).ToArray(), ignore_case);
			}
			// Find all directories that match the given pattern in our current directory
			List<DirectoryInfo> list = new List<DirectoryInfo>();
			try {
				// Loop through all directories in the current directory
				foreach (DirectoryInfo directory in current.GetDirectories()) {
					// Check if the directory fits the current pattern segment
					if (IsMatch(directory.Name, segments[0], ignore_case)) {
						list.AddRange(GetDirectories(directory, segments.Skip(1).ToArray(), ignore_case));
					}
				}
			} catch (UnauthorizedAccessException) {
				// Cannot access directory - just skip it
			}
			// Return the list of directories as an array
			return list.ToArray();
		}

		/// <summary>
		/// Find a collection of directories that match a given pattern
		/// </summary>
		/// <param name="pattern">The pattern to use for globbing</param>
		/// <param name="ignore_case">Use case insensitive glob</param>
		/// <returns>An array of directories that match the given pattern</returns>
		public static DirectoryInfo[] GetDirectories(string pattern, bool ignore_case) {
			// Cut the provided pattern into pieces and strip trailing empty segments
			string[] segments = pathSplitter.Split(pattern);
			// Trailing separators would leave empty segments at the end. They are removed so that
			// "dir\" and "dir" give the same result; a rooted pattern keeps its root's segment.
			while (segments.Length > (Path.IsPathRooted(pattern) ? 1 : 0) && String.IsNullOrEmpty(segments[segments.Length-1])) {
				segments = segments.Take(segments.Length-1).ToArray();
			}
			// Reached for an empty pattern.
			if (segments.Length == 0) {
				// If there were no path segments left, return an empty array
				return new DirectoryInfo[] {};
			}
			// Get the directory where we have to start our globbing
			DirectoryInfo dir;
			// Check if the path is rooted
			if (Path.IsPathRooted(pattern)) {
				// The first path segment must be the root so remove it
				dir = new DirectoryInfo(Path.GetPathRoot(pattern));
				segments = segments.Skip(1).ToArray();
			} else {
				// Get the current working directory
				dir = new DirectoryInfo(Directory.GetCurrentDirectory());
			}
			// Check for a singular directory
			if (segments.Length == 1) {
				// Check if the descriptor is the current directory
				if (segments[0] == ".") {
					// With a single "." segment the start directory itself is the result, and the
					// file system is not read at all.
					return new DirectoryInfo[] {dir};
				}
				// Directly look into the directory for the descriptor, only pass what's found
				List<DirectoryInfo> ls = new List<DirectoryInfo>();
				// This listing sits outside any try block. An UnauthorizedAccessException from the
				// start directory therefore reaches the caller here, unlike in the recursive walk.
				foreach (DirectoryInfo d in dir.GetDirectories()) {
					if (IsMatch(d.Name, segments[0], ignore_case)) {
						ls.Add(d);
					}
				}
				// When nothing matches, the code falls through to the recursive walk below with
				// the same segments.
				if (ls.Count > 0) {
					return ls.ToArray();
				}
			}
			// Start our globbing
			return GetDirectories(dir, segments, ignore_case);
		}

		/// <summary>
		/// Find a collection of directories that match a given pattern
		/// (As this method doesn't have the ignore_case parameter, the value for it is
		///  inferred from running platform)
		/// </summary>
		/// <param name="pattern">The pattern to use for globbing</param>
		/// <returns>An array of directories that match the given pattern</returns>
		public static DirectoryInfo[] GetDirectories(string pattern) {
			// Figure out what platform we're on...
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
				// Windows: Always use case insensitivity
				return GetDirectories(pattern, true);
			} else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ||
			      RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
				// Linux/MacOS: Always use case sensitivity
				return GetDirectories(pattern, false);
			} else {
				// Unknown: Best effort: Use the traditional windows style
				return GetDirectories(pattern, true);
			}
		}

		/// <summary>
		/// This simple path splitting regex splits any path into multiple pieces, supporting both windows and unix
		///   paths alike.
		/// </summary>
		private static Regex pathSplitter = new Regex(
			String.Format(
				"[{0}]+",
				Regex.Escape(
					String.Format(
						"{0}{1}",
						System.IO.Path.DirectorySeparatorChar,
						System.IO.Path.AltDirectorySeparatorChar
					)
				)
			)
		);
	}
}
