using System;
using Windows.UI;

namespace InkWorkspace.Uwp.Models
{
/// <summary>
/// One ink colour in the recent-colours list; RecentColors treats two entries with the same Color
/// as duplicates.
/// </summary>
public class ColorInfo
{
 
  public Color Color{ get; set;}
 
  public DateTime CreationDate{ get; set;}
 
}
}
