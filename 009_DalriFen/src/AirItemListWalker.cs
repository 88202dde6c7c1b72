using System;
using Common;
using EvveVex;

namespace DalriFen
{
	/// <summary>
	/// Walks the running schedule ahead of play, the way the player will run it: jumps are
	/// followed (a repeat block back to the wait that opens it, a repeat script to the start, a
	/// switch to the other schedule at its current row), and each row gets the time it will start
	/// at. The walk ends at the end of a schedule or when its time limit has passed.
	/// </summary>
	public class AirItemListWalker
	{
		public AirItemList List;
		public int Index;
		public AirItem Item;
		/// <summary>Start time of the current row.</summary>
		public DateTimeOffset ItemTime;
		/// <summary>Time where the walk stands: the start of the last row reached.</summary>
		public DateTimeOffset LastTime;
		/// <summary>The last step followed a jump.</summary>
		public bool IsJump;

		readonly TickLimit Limit;
		bool Skip;

		/// <summary>From the row the running schedule waits at, timed from the player's clock.</summary>
		public AirItemListWalker(TickLimit limit)
			: this(AirListManager.Instance.ActiveRun, AirListManager.Instance.ActiveRun.Wait, limit)
		{
			ItemTime = LastTime = List.Player.GetTime(false);
		}

		/// <summary>From a row of the running schedule, timed from that row's start.</summary>
		public AirItemListWalker(int line, TickLimit limit)
			: this(AirListManager.Instance.ActiveRun, line, limit)
		{
		}

		public AirItemListWalker(AirItemList list, int line, TickLimit limit)
		{
			List = list;
			Limit = limit;
			Index = line;
			Item = line >= 0 && line < list.Count ? list[line] : null;
			ItemTime = LastTime = Item != null ? Item.StartTime : DateTimeOffset.MinValue;
		}

		/// <summary>The current row is a jump (repeat block, repeat script or switch).</summary>
		public bool IsJumpRepeat => Item != null && Item.IsJump();

		/// <summary>The current row is a repeat block, whose loop can be left by skipping it.</summary>
		public bool IsBreak => Item != null && Item.Cmd == CmdEnum.RepeatBlock;

		/// <summary>The next step goes past the current jump instead of following it.</summary>
		public bool SkipBlock()
		{
			if (!IsJumpRepeat) return false;
			Skip = true;
			return true;
		}

		/// <summary>Steps to the next row; false at the end of the schedule or of the time limit.</summary>
		public bool Next()
		{
			if (Item == null || Limit.Expired) return false;
			DateTimeOffset end = ItemTime + (Item.IsBack() || Item.Cmd == CmdEnum.Pause ? Item.Duration : TimeSpan.Zero);
			IsJump = false;
			if (Item.IsJump() && !Skip)
			{
				IsJump = true;
				switch (Item.Cmd)
				{
					case CmdEnum.RepeatBlock:
						int i = Index - 1;
						while (i >= 0 && !List[i].IsWait()) i--;
						Index = Math.Max(i, 0);
						break;
					case CmdEnum.RepeatScript:
						Index = 0;
						break;
					case CmdEnum.SwitchShedule:
						var man = AirListManager.Instance;
						List = List == man.List1 ? man.List2 : man.List1;
						Index = List.Wait;
						break;
				}
			}
			else
				Index++;
			Skip = false;
			if (Index < 0 || Index >= List.Count)
			{
				Item = null;
				LastTime = end;
				return false;
			}
			Item = List[Index];
			ItemTime = Item.Cmd == CmdEnum.WaitTime && Item.StartTime > end ? Item.StartTime : end;
			LastTime = ItemTime;
			return true;
		}

		/// <summary>From the current row on, the first row that matches; false where none is found.</summary>
		public bool Search(Func<AirItem, bool> match)
		{
			while (Item != null)
			{
				if (match(Item)) return true;
				if (!Next()) return false;
			}
			return false;
		}
	}
}
