/*
 * Keeps one shared log sender for an owner and hands out per-source logging objects attached to
 * it. Init must run before GetLogging, TypesList or TypeStatus, which use the sender without a
 * null check; Close drops the sender and its loggings, so a later Init builds a fresh one.
 */
using Common;
using DrateBex.ComWrappers;
using NP=Common.NativProject;
using System;
using System.Collections.Generic;
using M=DrateBex.ComWrappers;

namespace DrateBex
{
  public class DorleBex
  {
    public string Owner;
    public static DorleBex Instance=new DorleBex();
    M.Com_SLLSLogSender Sender;
    List<M.Com_SLLSLogging> Loggings;

    public DorleBex() { Loggings=new List<M.Com_SLLSLogging>(); }

    public bool Init(string owner)
    {
      Owner=owner;
      if(Sender==null)
      {
        Sender=new M.Com_SLLSLogSender();
        Sender.NotifyWasError();
        Sender.SetOwner(owner);
      }
      return !Sender.WasError;
    }

    public void Close()
    {
      Loggings.Clear();
      Sender=null;
    }

    public object GetLogging(string source)
    {
      var lg=new M.Com_SLLSLogging();
      lg.SetParent(Sender.ComObject);
      lg.SetSource(source);
      Loggings.Add(lg);
      return lg.ComObject;
    }

    public void Log(string source,string type,string message)
    { if(Sender!=null) Sender.Log(source,type,message); }

    /// <summary>
    /// The reply is one string of names separated by NUL characters; a null reply becomes an empty
    /// array, and empty entries are dropped.
    /// </summary>
    public string[] TypesList()
    { return (Sender.GetTypesList()??"").Split(new char[] { '\0' },StringSplitOptions.RemoveEmptyEntries); }

    public bool TypeStatus(string type)
    { return Sender.GetTypeStatus(type).ToBool(); }
  }
}
