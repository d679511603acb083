/*
 * One XML-serialised distance rounding row: NameText holds the unit key, Distance the row's start
 * value and Contents the rounding step as text.
 */
using System;
using System.Threading;

namespace CommonSettings.Annotation
{
  [Serializable]
  public class DistanceRoundingItem : IDisposable
  {
    [System.Xml.Serialization.XmlAttribute]
    public int Key;
    [System.Xml.Serialization.XmlAttribute]
    public string NameText;
    [System.Xml.Serialization.XmlAttribute]
    public double Distance;
    public string Contents;

    public DistanceRoundingItem()
    {
    }

    public DistanceRoundingItem(string name, double distance, string content)
    {
      NameText = name;
      Distance = distance;
      Contents = content;
    }

    public void Dispose(bool dispose)
    {
      if (!dispose)
        return;
      Dispose();
    }

    /// <summary>
    /// Nothing is held that needs releasing, so both Dispose overloads do no work.
    /// </summary>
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
      // The step is 0.001 only when Contents is empty. Non-empty text first goes through
      // Base.Translate.TranslateNumberString with the culture's currency decimal separator, and if
      // TryParse then fails, the result becomes 0, not 0.001.
      double result = 0.001;
      if (!string.IsNullOrEmpty(Contents))
        double.TryParse(Base.Translate.TranslateNumberString(Contents, Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator), out result);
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
