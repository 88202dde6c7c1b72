// Stand-in for the SLTOOLKIT resource holder: the object a program hands to a resource (seat)
// server to hold the resources it locks. The server hands back a callback object per holder;
// here the holder keeps the callbacks it gave out and frees them all at once.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SLTOOLKITLib
{
	public interface ISLResourceHolder
	{
		void FreeAllResources();
		void GetResourceCallBack(object pSLResourceServerCallBack, out object ppSLResourceCallBack);
		void IsYourResourceCallBack(object pSLResourceCallBack);
	}

	/// <summary>Coclass interface: <c>new SLResourceHolder()</c> creates a <see cref="SLResourceHolderClass"/>.</summary>
	[ComImport]
	[Guid("4C8E2A61-7B3F-4D19-A5E2-0F6B8C3D9A17")]
	[CoClass(typeof(SLResourceHolderClass))]
	public interface SLResourceHolder : ISLResourceHolder
	{
	}

	public class SLResourceHolderClass : SLResourceHolder
	{
		/// <summary>The callback a server gets for one held resource: it names its holder and the server's own callback.</summary>
		public class ResourceCallBack
		{
			public SLResourceHolderClass Holder;
			public object ServerCallBack;
		}

		readonly List<ResourceCallBack> held = new List<ResourceCallBack>();

		public void GetResourceCallBack(object pSLResourceServerCallBack, out object ppSLResourceCallBack)
		{
			var callback = new ResourceCallBack { Holder = this, ServerCallBack = pSLResourceServerCallBack };
			held.Add(callback);
			ppSLResourceCallBack = callback;
		}

		/// <summary>Fails (E_FAIL) for a callback that this holder did not give out or has freed.</summary>
		public void IsYourResourceCallBack(object pSLResourceCallBack)
		{
			if (!held.Contains(pSLResourceCallBack as ResourceCallBack))
				throw new COMException("Not this holder's resource", unchecked((int)0x80004005));
		}

		public void FreeAllResources()
		{
			held.Clear();
		}
	}
}
