// Stand-in for a board's capture source object, as the manager hands it out for a video, mix or
// audio aux source: a PAL input (720x576, 25 fps, top field first, 48 kHz) with no signal
// connected. Its clock runs (25 frames a second, UTC file time); a picture read gives a black
// frame or field, levels and sound are silence, and the state reports no signal and no data.
// Two of the interfaces it answers, ComSubstitute.IFDCaptureVideoEx3 and IFDCaptureAudio, are
// declared in assemblies built on this one (DrateBex, ICONVERTIMAGELib), so the object is a proxy
// that answers its interfaces by method and parameter name.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace FDExtSrvdLib
{
	public class FDCaptureInput : RealProxy, IRemotingTypeInfo
	{
		const int Width = 720, Height = 576, SampleRate = 48000;
		const double FrameRate = 25;
		const int E_INVALIDARG = unchecked((int)0x80070057);
		static readonly string[] Interfaces = { "ComSubstitute.IFDCaptureVideoEx3", "ComSubstitute.IFDCaptureAudio", "FDExtSrvdLib.IFDCaptureState", "FDExtSrvdLib.IFDCaptureVideoModeInfoEx" };

		readonly CFDObjectInfo info;

		public FDCaptureInput(CFDObjectInfo info) : base(typeof(MarshalByRefObject))
		{
			this.info = info;
		}

		public string TypeName { get; set; }

		public bool CanCastTo(Type type, object o) => Array.IndexOf(Interfaces, type.FullName) >= 0;

		public override IMessage Invoke(IMessage message)
		{
			var call = (IMethodCallMessage)message;
			object[] args = call.Args;
			ParameterInfo[] parameters = call.MethodBase.GetParameters();
			int At(string name) => Array.FindIndex(parameters, p => p.Name == name);
			ulong time = (ulong)DateTime.UtcNow.ToFileTimeUtc();
			ulong frame = (ulong)(DateTime.UtcNow.Ticks / (long)(TimeSpan.TicksPerSecond / FrameRate));
			int channels = info.m_SoundChannels;
			try
			{
				switch(call.MethodName)
				{
					case "GetInputState": args[0] = 0; args[1] = 0; args[2] = FrameRate; args[3] = 0; break;
					case "GetLastValidFrameInfo": args[0] = 0L; break;
					case "GetSelectedInputName": args[0] = FDExtMgr.Text(info.m_FDObjName); break;
					case "GetVideoModeInfo": args[0] = new CCaptureVideoModeInfo { m_IsConfigFormatMatch = 1, m_DetectedInfo = Mode() }; break;
					case "GetVideoModeInfoEx": args[0] = new CCaptureVideoModeInfoEx { m_SelectedInputName = info.m_FDObjName, m_IsConfigFormatMatch = 1, m_DetectedInfo = Mode(), m_OriginalInfo = Mode() }; break;
					case "FDGetVideoParams": args[0] = Fill(parameters[0], "m_DX", Width, "m_DY", Height, "m_FrameRate", FrameRate, "m_UpperFieldTimerShift", 0.0, "m_LowerFieldTimerShift", 0.5 / FrameRate, "m_UpperFirst", 1); break;
					case "FDGetSoundParams": args[0] = Fill(parameters[0], "m_Valid", 1, "m_SampleRate", SampleRate, "m_Channels", channels, "m_FrameRate", FrameRate); break;
					case "FDGetVideoTime": args[0] = frame; args[1] = time; break;
					case "FDGetFifoStats": args[0] = 1u; args[1] = 0u; args[2] = frame; args[3] = time; break;
					case "FDReadWSSData": args[0] = 0ul; break;
					case "GetSoundLevels":
						Marshal.Copy(new double[(uint)args[1]], 0, (IntPtr)args[0], (int)(uint)args[1]);
						args[2] = frame;
						break;
					case "FDReadSoundData":
						// One frame of silence for the channels of the mask
						int bytes = (CFDCaptureSoundFormat)args[4] == CFDCaptureSoundFormat.FDCaptureSoundFormat_PCM16 ? 2 : 4;
						uint size = Math.Min((uint)args[1], (uint)(SampleRate / FrameRate * bytes * Math.Min(channels, Count((uint)args[5]))));
						Marshal.Copy(new byte[size], 0, (IntPtr)args[0], (int)size);
						args[2] = frame;
						args[3] = size;
						break;
					case "FDReadVideoFrameDataEx": case "FDReadVideoFieldDataEx": case "FDReadVideoFrameData": case "FDReadVideoFieldData": case "FDReadVideoFieldPreview":
						// A black picture of the asked size, or of the input's frame or field
						if((CFDCaptureVideoFormat)args[At("DataFormat")] != CFDCaptureVideoFormat.FDCaptureVideoFormat_BGRA)
							throw new COMException("Only BGRA pictures are read here", E_INVALIDARG);
						int dx = At("dx") < 0 ? Width : (int)args[At("dx")];
						int dy = At("dy") < 0 ? (call.MethodName.Contains("Field") ? Height / 2 : Height) : (int)args[At("dy")];
						int stride = (int)args[2];
						if(dx < 0 || dy < 0 || stride < dx * 4 || (uint)args[1] < (uint)(stride * dy))
							throw new COMException("The buffer doesn't hold " + dx + "x" + dy + " pixels", E_INVALIDARG);
						var line = new byte[dx * 4];
						for(int x = 3; x < line.Length; x += 4)
							line[x] = 255;
						for(int y = 0; y < dy; y++)
							Marshal.Copy(line, 0, (IntPtr)args[0] + y * stride, line.Length);
						args[At("pFrameNumber")] = frame;
						args[At("pWSSFlags")] = 0ul;
						break;
					default:
						throw new NotSupportedException(call.MethodName);
				}
			}
			catch(Exception e)
			{
				return new ReturnMessage(e, call);
			}
			return new ReturnMessage(null, args, args.Length, call.LogicalCallContext, call);
		}

		/// <summary>The input's mode (PAL 4:3); with no signal none is detected.</summary>
		static CCaptureVideoModeInfoEx_I Mode()
		{
			return new CCaptureVideoModeInfoEx_I
			{
				m_DX = Width, m_DY = Height, m_FrameRateUp = (int)FrameRate, m_FrameRateDown = 1,
				m_AspectRatioH = 4, m_AspectRatioV = 3, m_VideoModeDescription = FDExtMgr.Chars("PAL 720x576 25i")
			};
		}

		/// <summary>A struct of the parameter's type (its callers' declaration) with the named fields set.</summary>
		static object Fill(ParameterInfo parameter, params object[] fields)
		{
			Type type = parameter.ParameterType.GetElementType();
			object value = Activator.CreateInstance(type);
			for(int i = 0; i < fields.Length; i += 2)
			{
				FieldInfo field = type.GetField((string)fields[i]);
				field.SetValue(value, Convert.ChangeType(fields[i + 1], field.FieldType));
			}
			return value;
		}

		static int Count(uint mask)
		{
			int n = 0;
			for(; mask != 0; mask &= mask - 1)
				n++;
			return n;
		}
	}
}
