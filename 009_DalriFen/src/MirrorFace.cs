/*
 * Sends and receives mirror, query and answer messages through one messaging connection and queue.
 * Init connects, creates the queue named by the caller, hooks the queue's message, error and
 * notify callbacks and loads the send list from the settings. Incoming messages are routed to one
 * of five events by subject. Error and notify callbacks set or clear ErrorText on the matching
 * send-list item and raise SendListChanged. SendThroughList copies a message to every listed
 * destination while sending is enabled.
 */
using System;
using System.Collections.Generic;
using EvveVex;
using DrateBex;
using Common;

namespace DalriFen {
	public class MirrorFace {
		public static MirrorFace Instance = new MirrorFace();
		//---- статические данные файла settings.xml

		private static SetsMirror Sets = Settings.Instance.Mirror;
		/// <summary>
		/// Subjects used to route incoming messages; any other subject goes to OnOther.
		/// </summary>
		public static readonly string MirrorSubject = "OnAir1.Mirror";
		public static readonly string Mirror2Subject = "OnAir2.Mirror";
		public static readonly string QuerySubject = "OnAir1.MirrorQuery";
		public static readonly string AnswerSubject = "OnAir1.MirrorAnswer";

		/// <summary>
		/// One send destination. A null or empty Queue is sent to this instance's queue name, and
		/// ErrorText holds the subject of the last error reported for it, or null after a notify.
		/// </summary>
		public class SendItem {
			public string Machine;
			public string Queue;
			public string ErrorText;

			public Item Item;

			public string TitleStr() {
				// Strips the SolreTia prefix for display; e.g. machine PC1 with queue SolreTiaMain
				// gives "PC1   #Main", and a null queue gives just the machine.
				string s = Queue == null ? null : Queue.StartsWith("SolreTia") ? Queue.Substring("SolreTia".Length) : Queue;
				return s == null ? Machine : Machine + "   #" + s;
			}
		}

		//---- Свойства

		public List<SendItem> SendList;
		SLMSConnectionFace Connection;
		SLMSQueueFace Queue;
		public int AnswerCount;

		/// <summary>
		/// Set whenever the list or an item's error state changes; nothing here clears it.
		/// </summary>
		public bool SendListChanged;

		public event Action<SLMSMessage> OnMirror;
		public event Action<SLMSMessage> OnMirror2;
		public event Action<SLMSMessage> OnQuery;
		public event Action<SLMSMessage> OnAnswer;
		public event Action<SLMSMessage> OnOther;

		//---- событийные функции

		public MirrorFace() {
			SendList = new List<SendItem>();
		}

		public void UpdateSendList() {
			SendList.Clear();
			foreach (Item item in Sets.SendList) {
				// Entries are stored as machine or machine/queue, the same form AddMachine writes.
				string[] m = item.Str.PairSplit('/');
				SendList.Add(new SendItem {
					Machine = m[0], Queue = m[1],
					Item = item
				});
			}
			SendListChanged = true;
		}

		public bool Init(string name) {
			Connection = new SLMSConnectionFace();
			Queue = new SLMSQueueFace();

			if (!Connection.Connect()) {
				NotifyWindow.Error(Connection.ErrorText());
				return false;
			} else {
				// If creation fails but the queue already exists, creation is retried once; Init
				// still returns true when the retry fails.
				if (!Queue.Create(name, Connection)) {
					NotifyWindow.Error(Queue.ErrorText());
					if (!Queue.QueueExist())
						return false;
					if (!Queue.Create(name, Connection)) {
						NotifyWindow.Error(Queue.ErrorText());
					}
				}

				// Handlers are hooked only after the queue is created, and the send list is
				// rebuilt on every Init.
				Queue.OnMessage += Queue_OnMessage;
				Queue.OnError += Queue_OnError;
				Queue.OnNotify += Queue_OnNotify;
				UpdateSendList();
				return true;
			}
		}

		public void Close() {
			Queue.Close();
			Connection.Close();
		}

		void Queue_OnMessage(SLMSMessage obj) {
			if (obj.Subject == MirrorSubject) {
				// Mirror subjects are passed on only when listening is on and not disabled;
				// queries and answers are passed on regardless.
				if (Sets.Listen.Val && !Sets.ListenDisable.Val && OnMirror != null)
					OnMirror(obj);
			} else if (obj.Subject == Mirror2Subject) {
				if (Sets.Listen.Val && !Sets.ListenDisable.Val && OnMirror2 != null)
					OnMirror2(obj);
			} else if (obj.Subject == QuerySubject) {
				if (OnQuery != null)
					OnQuery(obj);
			} else if (obj.Subject == AnswerSubject) {
				if (OnAnswer != null)
					OnAnswer(obj);
			} else {
				if (OnOther != null)
					OnOther(obj);
			}
		}

		void Queue_OnError(SLMSMessage obj) {
			string mess = SM.New + "Error message from" - obj.Machine + '/' + obj.Queue + SM.NL + obj.Subject + SM.NL + "Parameters: " + obj.Body;
			Trace.WriteLine(mess);
			Log.MessTimeCurrent(mess);
			// The error body names the failed destination as machine/queue. Only the first
			// matching item gets the error subject; the match ignores case, and a null item queue
			// stands for this queue's name.
			string[] m = obj.Body.PairSplit('/');
			for (int i = 0; i < SendList.Count; i++) {
				SendItem item = SendList[i];
				if (item.Machine.EqualsNoCase(m[0]) && (item.Queue ?? Queue.Name).EqualsNoCase(m[1])) {
					item.ErrorText = obj.Subject;
					SendListChanged = true;
					return;
				}
			}
		}

		void Queue_OnNotify(SLMSMessage obj) {
			for (int i = 0; i < SendList.Count; i++) {
				SendItem item = SendList[i];
				// Clears the error of the first item that matches the sender exactly; unlike the
				// error path, this comparison is case-sensitive.
				if (item.Machine == obj.Machine && (item.Queue ?? Queue.Name) == obj.Queue) {
					item.ErrorText = null;
					SendListChanged = true;
					return;
				}
			}
		}

		//--------
		//send ping request to all machines in the list to gain notifications about fail machines

		public void CheckSendList() {
			foreach (SendItem item in SendList)
				Queue.Ping(0, item.Machine, item.Queue); //one of the following calls Queue_OnNotify or Queue_OnError
		}

		//-------

		public void Send(string machine, string queue, string subject, string body, bool notify) {
			// Empty or null machine and queue default to this connection and queue, so a message
			// with neither goes to this instance itself.
			Queue.SendMessage(0, 0, notify, machine.NullEmpty() ?? Connection.Name, queue.NullEmpty() ?? Queue.Name, subject, body);
		}

		public void SendQuery(string machine, string queue, string body) {
			Queue.SendMessage(0, 0, false, machine.NullEmpty() ?? Connection.Name, queue.NullEmpty() ?? Queue.Name, QuerySubject, body);
		}

		public void SendAnswer(string machine, string queue, string body) {
			Queue.SendMessage(0, 0, false, machine.NullEmpty() ?? Connection.Name, queue.NullEmpty() ?? Queue.Name, AnswerSubject, body);
		}

		public void SendAnswer(SLMSMessage msg, string subject, string body) {
			// AnswerCount increments before each reply, so the first answer goes out numbered 1.
			AnswerCount++;
			Queue.SendAnswerMessage(msg, AnswerCount, subject, body);
		}

		public void SendAnswer(SLMSMessage msg, string body) {
			SendAnswer(msg, AnswerSubject, body);
		}

		//send through send list

		public void SendThroughList(string body) {
			SendThroughList(MirrorSubject, body);
		}
		public void SendThroughList2(string body) {
			SendThroughList(Mirror2Subject, body);
		}

		public void SendThroughList(string subject, string body) {
			if (!Sets.Send.Val || Sets.SendDisable.Val) return;
			// Notification is requested only for destinations currently marked with an error.
			foreach (SendItem item in SendList)
				Send(item.Machine, item.Queue, subject, body, item.ErrorText != null);
		}

		/// <summary>
		/// Removes the item from both the runtime list and the settings so they stay matched.
		/// </summary>
		public void RemoveMachine(SendItem item) {
			SendList.Remove(item);
			Sets.SendList.Remove(item.Item);
		}

		public SendItem AddMachine(string machine, string queue) {
			string s = queue == null ? machine : SM.New + machine + "/" + queue;
			// A duplicate entry string returns null without changing anything. A new entry is
			// pinged at once, so its state arrives through the queue callbacks.
			if (Sets.SendList.Find(s) != null) return null;

			Item item = new Item { Str = s };
			Sets.SendList.Add(item);
			SendItem item1 = new SendItem {
				Machine = machine, Queue = queue,
				Item = item
			};
			SendList.Add(item1);
			Queue.Ping(0, machine, queue);
			return item1;
		}
	}
}
