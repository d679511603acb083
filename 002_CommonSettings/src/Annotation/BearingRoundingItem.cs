/*
 * One XML-serialised bearing rounding row: NameText holds the bearing type key, Distance the row's
 * start value and Contents the rounding step as text, which GetRounding parses when asked.
 */
using System;

namespace CommonSettings.Annotation
{
  [Serializable]
  public class BearingRoundingItem : IDisposable
  {
    [System.Xml.Serialization.XmlAttribute]
    public int Key;
    [System.Xml.Serialization.XmlAttribute]
    public string NameText;
    [System.Xml.Serialization.XmlAttribute]
    public double Distance;
    public string Contents;

    public BearingRoundingItem()
    {
    }

    public BearingRoundingItem(string name, double dist, string content)
    {
      NameText = name;
      Distance = dist;
      Contents = content;
    }

    public void Dispose(bool dispose)
    {
      if (!dispose)
        return;
      // Nothing is held that needs releasing, so both Dispose overloads do no work.
      Dispose();
    }

    public void Dispose()
    {
    }

    public void Clear()
    {
      // Resets only Key to 10; the name, distance and contents stay.
      Key = 10;
    }

    public void CopyTo(DistanceRoundingItem data)
    {
      data.Key = Key;
      data.NameText = NameText;
      data.Distance = Distance;
      data.Contents = Contents;
    }

    public void SetDistance(string data)
    {
      if (!string.IsNullOrEmpty(data))
      {
        double result;
        if (double.TryParse(data, out result))
        {
          Distance = result;
          return;
        }
      }
      // Empty or unparsable text sets Distance to 0.
      Distance = 0.0;
    }

    public double GetRounding()
    {
      // Parses with the current culture; empty or unparsable Contents gives 0, which
      // GetRoundedDisplayBearing treats as no rounding.
      double result = 0.0;
      if (string.IsNullOrEmpty(Contents))
        return result;
      double.TryParse(Contents, out result);
      return result;
    }

    public bool IsValidName()
    {
      // A row counts as valid when either the name or the contents is non-empty.
      return !string.IsNullOrEmpty(NameText) || !string.IsNullOrEmpty(Contents);
    }

    public string GetDisplayData()
    {
      return NameText + "\t" + Distance.ToString() + "\t" + Contents + "\r\n";
    }

    public string GetDisplayValue()
    {
      return Contents;
    }
  }
}
