/*
 * Carries a version, a process id as a string, a close flag and an argument array, and is marked
 * Serializable.
 */
using System;

namespace DorriVo.Entities.Ui {
  [Serializable()]
  public class InstanceDetails {
    public string Version { get; set; }
    public string ProcessId { get; set; }
    public bool IsClose { get; set; }
    public string[] Args { get; set; } 
  }
}
