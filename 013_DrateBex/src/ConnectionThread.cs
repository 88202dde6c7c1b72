using System;
using System.Windows.Threading;
using Common;
using DrateBex.ComWrappers;


namespace DrateBex {
  public class ConnectionThread:NotifyThread {
    public bool Connected;
    public bool Active;
    public volatile bool Timeout;
    public volatile string ErrorText;

    public ConnectionThread(string name= null, System.Threading.ThreadPriority priority= System.Threading.ThreadPriority.BelowNormal):base(name, priority) { }
    protected virtual IErrInfo Connect() { return new ErrInfo("Empty"); }
    protected virtual void Disconnect() { }

    public Action ConnectionChanged;
    void OnConnectionChanged() {
      if(ConnectionChanged!=null) ConnectionChanged();
    }

    IErrInfo Connection;

    //Для переопределения работы с последним вызовом execute-notify-notify
    //Удобно вызывать из другого потока. Вызов будет повторен для этого объекта если он занят.
    //Если вызвана одна функция несколько раз подряд, то отработает только последняя копия нотификации.
    //Выполняется в потоке, поэтому выполнение не должно быть долгим, а уведомление короткими,
    //иначе лучше использовать Invoke для определенного действия.
    public void Call(string action, Action execute, Action notify, bool candrop) {
      if(!Active) return;
      // While disconnected, each call instead tries to connect, at most once every 10 seconds and
      // only when the thread is idle.
      if(!Connected) {
        var now= DateTimeOffset.Now;
        if(now-LastCall<TimeSpan.FromSeconds(10)) return;
        if(IsBusy) return;
        LastCall= now;
        Invoke(DoConnect);
        return;
      }

      // A call that is still busy after 2 seconds is treated as a timeout; the flag makes Execute
      // disconnect instead of queueing more work.
      if(Busy && DateTimeOffset.Now-LastCall>TimeSpan.FromSeconds(2)) {
        Timeout= true; return;
      }
      base.Call(action, execute, notify, candrop);
    }

    void DoConnect() {
      Connection= Connect();
      // valid is read on this thread; the state flags and LastCall change on the dispatcher
      // thread.
      bool valid= Connection.Valid;
      AppDispatcher.BeginInvoke(delegate {
        if(valid) Connected= true;
        else ErrorText= Connection.ErrorReport(false);
        LastCall= DateTimeOffset.Now;
        OnConnectionChanged();
      });
    }

    void DoDisconnect() {
      // The reason is picked in priority order: exit first, then the connection error, then
      // timeout, otherwise a plain disconnect.
      ErrorText= !Active? "Exit": Connection.LastError? Connection.ErrorReport(false): Timeout? "Timeout": "Disconnect";
      Disconnect();
      AppDispatcher.BeginInvoke(delegate {
        Connected= Busy= Timeout= false;
        Clear();
        OnConnectionChanged();
      });
    }

    protected override void Execute(string action, Action execute) {
      base.Execute(action, execute);
      // The disconnect runs on the worker after the failing step, so Connect and Disconnect stay
      // on the same thread.
      if(Connection.LastError || Timeout) DoDisconnect();
    }

    protected override void Notify(string action, Action notify) {
      // After an error or timeout the notification is dropped so stale results do not reach the
      // UI.
      if(Connection.LastError || Timeout) return;
      base.Notify(action, notify);
    }

    public void Exit() {
      Active= false;
      if(Connected) {
        if(Busy) Timeout= true;
        else Invoke(DoDisconnect);
        // Waits up to one second for the dispatcher to clear Connected before the base thread
        // exits.
        Spin.SpinUntil(delegate { return !Connected; }, 1.0, 0.005);
      }      
      base.Exit();
    }
  }
}
