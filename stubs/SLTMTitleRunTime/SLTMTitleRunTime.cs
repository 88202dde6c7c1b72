// Stand-in for the title runtime COM library (SLTMTitleRunTime): the title project manager
// (class id 9657B01D-9F5E-4018-A5F4-C8FDBD56D685) and its run-time title objects. The title engine
// is not here: the manager reads the project file (XML, one child element of the root per title
// object), and each object keeps its task and play state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;

namespace SLTMTitleRunTime
{
	public enum SLTMRunTimeStatus
	{
		SLTM_ITitleRTime4_Arm,
		SLTM_ITitleRTime4_Loading,
		SLTM_ITitleRTime4_Playing,
		SLTM_ITitleRTime4_Filling
	}

	public partial interface ISLTMTitleRunTimeMgr
	{
		int NumObjects { get; }
		object GetRunTimeInterface(int index);
		void Uninit();
	}

	public partial interface ISLTMTitleRunTimeMgr2 : ISLTMTitleRunTimeMgr
	{
	}

	public partial interface ISLTMTitleRunTimeMgr4 : ISLTMTitleRunTimeMgr2
	{
		/// <summary>Loads the project and binds it to the title engine (the preview's target).</summary>
		void Init2(string projectFile, object titleEngine, int flags);
	}

	public partial interface ISLTMTitlePrimaryInit
	{
		void PrimaryInit(int lcid, string guardEventName);
	}

	public partial interface ISLTMTitleRunTime4
	{
		SLTMRunTimeStatus Status { get; }
		void LoadTask(string task);
		void Start(double startTime, double duration);
		void Abort(double abortTime);
	}

	public static partial class SLTitleProjectMgrCreator
	{
		public const string ProjectMgrClassId = "9657B01D-9F5E-4018-A5F4-C8FDBD56D685";

		/// <summary>Creates the class of that id; only the project manager is here.</summary>
		public static object Create(string clsid)
		{
			if (new Guid(clsid) != new Guid(ProjectMgrClassId))
				throw new COMException("Class not registered: " + clsid, unchecked((int)0x80040154));
			return new SLTitleProjectMgr();
		}
	}

	public partial class SLTitleProjectMgr : ISLTMTitleRunTimeMgr4, ISLTMTitlePrimaryInit
	{
		readonly List<SLTitleRunTime> objects = new List<SLTitleRunTime>();

		public int Lcid { get; private set; }
		public string GuardEventName { get; private set; }
		public string ProjectFile { get; private set; }
		public object TitleEngine { get; private set; }

		public void PrimaryInit(int lcid, string guardEventName)
		{
			Lcid = lcid;
			GuardEventName = guardEventName;
		}

		public void Init2(string projectFile, object titleEngine, int flags)
		{
			var project = new XmlDocument();
			try
			{
				project.Load(projectFile);
			}
			catch (Exception e) when (e is XmlException || e is System.IO.IOException)
			{
				throw new COMException("Can't load title project " + projectFile + ": " + e.Message, unchecked((int)0x80004005));
			}
			Uninit();
			ProjectFile = projectFile;
			TitleEngine = titleEngine;
			foreach (XmlNode node in project.DocumentElement.ChildNodes)
			{
				if (node is XmlElement element)
					objects.Add(new SLTitleRunTime(element.GetAttribute("name")));
			}
		}

		public int NumObjects => objects.Count;

		public object GetRunTimeInterface(int index) => objects[index];

		public void Uninit()
		{
			objects.ForEach(obj => obj.Abort(0));
			objects.Clear();
			TitleEngine = null;
		}
	}

	public partial class SLTitleRunTime : ISLTMTitleRunTime4
	{
		public SLTitleRunTime(string name) => Name = name;

		public string Name { get; }
		public string Task { get; private set; }
		SLTMRunTimeStatus status = SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm;
		double playStart, stopAt;

		/// <summary>Playing from Start until the stop time that Stop gave has come on the board clock.</summary>
		public SLTMRunTimeStatus Status
		{
			get
			{
				if (status == SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing && Clock >= stopAt)
					status = SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm;
				return status;
			}
			private set { status = value; }
		}

		/// <summary>
		/// A task that names a file needs the file, as PreloadTask does; a task of several lines
		/// (a live input's "name = value" lines) names none.
		/// </summary>
		public void LoadTask(string task)
		{
			Status = SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm;
			TaskLength(task, out string file);
			if (file.Length > 0 && file.IndexOf('\n') < 0 && !System.IO.File.Exists(file))
			{
				Task = null;
				throw new COMException("Task not found: " + file, unchecked((int)0x80070002));
			}
			Task = task;
		}

		/// <summary>Plays from the start time, or from now where that has passed.</summary>
		public void Start(double startTime, double duration)
		{
			if (Task == null)
				throw new COMException("No task loaded", unchecked((int)0x8000FFFF));
			playStart = Math.Max(startTime, Clock);
			stopAt = double.MaxValue;
			Status = SLTMRunTimeStatus.SLTM_ITitleRTime4_Playing;
		}

		public void Abort(double abortTime) => Status = SLTMRunTimeStatus.SLTM_ITitleRTime4_Arm;
	}
}
