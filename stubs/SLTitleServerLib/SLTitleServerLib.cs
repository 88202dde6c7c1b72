// Stand-in for the SLTitleServer title engine COM library (target SLTitleServerTarget,
// CLSID 9A111103-0028-4451-A21B-0C570A6A4D3A), with the members the preview control calls.
// The engine is not here: the target renders a test frame computed from its parameters and the
// frame number (a gradient with a moving bar), and hands it to the render helper.
using System;

namespace SLTitleServerLib
{
	public enum CSoundSampleType
	{
		SoundSampeType_Int16,
		SoundSampeType_Int32,
		SoundSampeType_Float
	}

	public enum CTitleServerSetProperty
	{
		TitleServerProperty_EnableROTRegistration
	}

	public struct CTargetParams
	{
		public int m_DX;
		public int m_DY;
		public double m_FrameRate;
		public double m_UpperFieldTimerShift;
		public double m_LowerFieldTimerShift;
		public int m_UpperFirst;
	}

	public struct CSoundTargetParams
	{
		public int m_Channels;
		public CSoundSampleType m_Type;
		public int m_SampleSize;
		public double m_FrameRate;
		public int m_SampleRate;
		public int m_Valid;
	}

	public struct CSoundShotDescriptor
	{
		public int m_Size;
		public IntPtr m_Buffer;
	}

	public interface ISLTitleRenderHelper_1
	{
		void PutBuffer(int dx, int dy, int Stride, int cb, ref byte Data);
	}

	public interface ISLTitleRenderSoundHelper
	{
		void PutSoundBuffers(int ShotsCount, ref CSoundShotDescriptor pSoundShots);
	}

	public interface ISLTitleServerTarget
	{
		void NextFrame(int frames);
		void RenderFrame_1(ISLTitleRenderHelper_1 helper);
		void SetTargetParams(ref CTargetParams targetParams);
	}

	public interface ISLTitleServerSoundTarget
	{
		void SetSoundTargetParams(ref CSoundTargetParams soundParams, int flags);
	}

	public interface ISLTitleServerMiscProperties
	{
		void TitleServerSetProperty(CTitleServerSetProperty property, int value);
	}

	public class SLTitleServerTarget : ISLTitleServerTarget, ISLTitleServerSoundTarget, ISLTitleServerMiscProperties
	{
		byte[] background;
		byte[] frame;

		public CTargetParams TargetParams { get; private set; }
		public CSoundTargetParams SoundParams { get; private set; }
		public bool ROTRegistration { get; private set; }
		/// <summary>Frame number on the engine's timeline, advanced by NextFrame.</summary>
		public long FrameNumber { get; private set; } = -1;

		/// <summary>
		/// Takes the frame size and rate; the background is a blue-to-green gradient of that size.
		/// </summary>
		public void SetTargetParams(ref CTargetParams targetParams)
		{
			if(targetParams.m_DX <= 0 || targetParams.m_DY <= 0 || targetParams.m_FrameRate <= 0)
				throw new ArgumentException("Bad target size or frame rate");
			TargetParams = targetParams;
			int dx = targetParams.m_DX, dy = targetParams.m_DY;
			background = new byte[dx * dy * 4];
			frame = new byte[background.Length];
			for(int y = 0; y < dy; y++)
			{
				for(int x = 0; x < dx; x++)
				{
					int i = (y * dx + x) * 4;
					background[i] = (byte)(255 * (dx - x) / dx);
					background[i + 1] = (byte)(255 * y / dy);
					background[i + 3] = 255;
				}
			}
		}

		public void SetSoundTargetParams(ref CSoundTargetParams soundParams, int flags) => SoundParams = soundParams;

		public void TitleServerSetProperty(CTitleServerSetProperty property, int value)
		{
			if(property == CTitleServerSetProperty.TitleServerProperty_EnableROTRegistration)
				ROTRegistration = value != 0;
		}

		public void NextFrame(int frames) => FrameNumber += frames;

		/// <summary>
		/// Renders the current frame: the background with a white bar that moves 8 pixels a frame.
		/// </summary>
		public void RenderFrame_1(ISLTitleRenderHelper_1 helper)
		{
			if(frame == null)
				throw new InvalidOperationException("Target parameters are not set");
			int dx = TargetParams.m_DX, dy = TargetParams.m_DY, stride = dx * 4;
			Buffer.BlockCopy(background, 0, frame, 0, frame.Length);
			int bar = (int)(Math.Max(FrameNumber, 0) * 8 % dx);
			for(int y = 0; y < dy; y++)
			{
				for(int x = bar; x < bar + 8 && x < dx; x++)
				{
					int i = y * stride + x * 4;
					frame[i] = frame[i + 1] = frame[i + 2] = 255;
				}
			}
			helper.PutBuffer(dx, dy, stride, frame.Length, ref frame[0]);
		}
	}
}
