// Stand-in for the SL2NDIBridge COM server (board <-> NDI bridge) and the receiver interfaces its
// callers use. The NDI runtime and the boards are not here: senders and receivers keep their
// parameters and state, and move no video.
using System;
using System.Runtime.InteropServices;

namespace SL2NDIBridgeLib
{
	// The receiver interfaces are missing from the interop file; declared here with the members called.
	public interface ISL2NDIReceiver
	{
		void Init(string ndiParams, string fdName, string regionName, int regionLayer);

		void Stop();
	}

	public interface ISL2NDIReceiver2 : ISL2NDIReceiver
	{
		void Init2(string ndiParams, string fdName, string regionName, int regionLayer, int precise);
	}

	public class SL2NDICreator : ISL2NDICreator, ISL2NDICreator2
	{
		public string GuardEventName { get; private set; }

		public void InitGuard(string guardEventName) => GuardEventName = guardEventName;

		public object CreateSender() => new Sender();

		public object CreateReceiver() => new Receiver(false);

		public object CreatePullReceiver() => new Receiver(true);

		public class Sender : ISL2NDISender
		{
			public string InitParams { get; private set; }
			public string FDSrcName { get; private set; }
			public ESyncOptions Sync { get; private set; }
			public bool Running { get; private set; }

			public void Init(string initParams, string fdSrcName, ESyncOptions sync)
			{
				if(string.IsNullOrEmpty(fdSrcName))
					throw new COMException("No Forward source", unchecked((int)0x80070057));
				InitParams = initParams;
				FDSrcName = fdSrcName;
				Sync = sync;
				Running = true;
			}

			public void Stop() => Running = false;
		}

		public class Receiver : ISL2NDIReceiver2, ISL2NDIReceiverActivate, ISL2NDIReceiverConfig, ISL2NDIReceiverCrop
		{
			public Receiver(bool pull) => Pull = pull;

			public bool Pull { get; }
			public string NdiParams { get; private set; }
			public string FDName { get; private set; }
			public string RegionName { get; private set; }
			public int RegionLayer { get; private set; }
			public bool Precise { get; private set; }
			public bool Running { get; private set; }
			public bool Shown { get; private set; }
			public bool DebugCounters { get; private set; }
			public bool TraceDebug { get; private set; }
			public double[] Crop { get; private set; } = new double[4];

			public void Init(string ndiParams, string fdName, string regionName, int regionLayer) => Init2(ndiParams, fdName, regionName, regionLayer, 0);

			public void Init2(string ndiParams, string fdName, string regionName, int regionLayer, int precise)
			{
				if(string.IsNullOrEmpty(ndiParams) || string.IsNullOrEmpty(fdName))
					throw new COMException("No NDI source or Forward target", unchecked((int)0x80070057));
				NdiParams = ndiParams;
				FDName = fdName;
				RegionName = regionName;
				RegionLayer = regionLayer;
				Precise = precise != 0;
				Running = true;
			}

			public void Stop() => Running = false;

			public void Activate(int bShow) => Shown = bShow != 0;

			public void SetDebugFlags(int bShowDebugCouners, int bTraceDebug)
			{
				DebugCounters = bShowDebugCouners != 0;
				TraceDebug = bTraceDebug != 0;
			}

			public void SetCrop(double fromLeft, double fromTop, double fromRight, double fromBottom) => Crop = new[] { fromLeft, fromTop, fromRight, fromBottom };
		}
	}
}
