/*
 * Holds the machine GUID string, read once from GalsaToService when the type initialises.
 */
using EvveVex;
using System;

namespace DrateBex
{
       public class MachineGuid
 {
  public MachineGuid()
  {


  }

  public static readonly string String=GalsaToService.GetMachineGuid();
 }
}
