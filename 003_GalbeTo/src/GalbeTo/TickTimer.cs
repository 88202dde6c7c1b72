/*
 * Runs a DispatcherTimer, every 0.1 seconds at first. Each tick advances the optional init
 * sequence one step, ignoring its values; once that sequence ends, or if there is none, every tick
 * calls Tick.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace GalbeTo
{
public class TickTimer
{ public DispatcherTimer Timer;
  public IEnumerator<object> Init;
  public Action Tick;
  
  public TickTimer( IEnumerable<Object> init,Action tick )
  { if( init!=null ) Init= init.GetEnumerator();
    Tick= tick; Timer= new DispatcherTimer() { Interval=TimeSpan.FromSeconds(.1),IsEnabled=true };
    Timer.Tick+= Timer_Tick;
  }
  
  void Timer_Tick( object sender,EventArgs e )
  { if( Init!=null )
    { if( !Init.MoveNext() ) Init=null;
    }
    else Tick();
  }
  
  public double Interval
  { get { return Timer.Interval.TotalSeconds; }
    set { Timer.Interval= TimeSpan.FromSeconds(value); }
}

  public bool IsEnabled
  { get { return Timer.IsEnabled; }
    set { Timer.IsEnabled= value; }
  }
}

}
