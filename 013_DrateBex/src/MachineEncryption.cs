/*
 * Encrypts and decrypts strings with DumbCrypt's base-64 form, seeded by the hash of the machine
 * GUID string; empty input gives null.
 */
using Common;
using System;

namespace DrateBex
{
       public class MachineEncryption
 {
  static int Seed=MachineGuid.String.GetHashCode();

  public static string Encrypt(string value)
  {
   return value.IsEmpty()?null:DumbCrypt.Encrypt64(value,Seed);
  }
  public static string Decrypt(string value)
  {
   return value.IsEmpty()?null:DumbCrypt.Decrypt64WithCheck(value,Seed);
  }
 }
}
