/*
 * Declares the contract for an audio file processor that checks whether a file is suitable or a
 * duplicate and decides whether normalization is needed. Start returns an untyped object, and
 * GetProgress, Stop and Close each accept an untyped context object. Every method takes a
 * TextWriter, an ILogger and a source file path.
 */
using System.IO;

using BelleNex.Audio;

namespace BelleNex
{
	public interface IFileContentProcessorAudio
	{
		/// <summary>
		/// bForceAudioFiles defaults to false, so callers may leave it out.
		/// </summary>
		bool IsFileSuitable(TextWriter logWriter, string fullPath, string fileExtension, ILogger logger, string sourceFilePath, bool bUseWAVWithOutAVI, bool bForceAudioFiles = false);
		bool CheckFileDuplicate(TextWriter logWriter, string fullPath, string fileExtension, ILogger logger, string sourceFilePath);

		NormalizationCheckResult CheckFileForProcessing(TextWriter logWriter, string fullPath, ILogger logger, string sourceFilePath, bool bCheckMediaFileSizeAndTime, ForceProcessing forceFileProcessing, SoundNormalizationMode mode, double level);
		object Start(TextWriter logWriter, string fullPath, ILogger logger, string sourceFilePath, bool bCreateIniFileOnFail, SoundNormalizationMode mode, double level, uint maxKBytePerSec);
		bool GetProgress(TextWriter logWriter, object context, out byte percentage, out string errorMessage, ILogger logger, string sourceFilePath);
		void Stop(TextWriter logWriter, object context, ILogger logger, string sourceFilePath);
		void Close(TextWriter logWriter, object context, WriteLogMode logMode, ILogger logger, string sourceFilePath);

		void SetDefaultVolume(TextWriter logWriter, string fullPath, ILogger logger, string sourceFilePath);
	}
}
