using System.Xml.Linq;

namespace Ixrodor.Designer.Library.Utility
{
  public class VisioCellXml
  {
    public VisioCellXml(XElement cellElement) {
      XElement = cellElement;
    }

    public string Name {
      get { return XElement.Attribute("N")?.Value; }
      set { XElement.SetAttributeValue("N", value); }
    }

    public string Value {
      get { return XElement.Attribute("V")?.Value; }
      set { XElement.SetAttributeValue("V", value); }
    }

    public string Unit {
      get { return XElement.Attribute("U")?.Value; }
      set { XElement.SetAttributeValue("U", value); }
    }
    public string Formula {
      get { return XElement.Attribute("F")?.Value; }
      set { XElement.SetAttributeValue("F", value); }
    }
    public string Error {
      get { return XElement.Attribute("E")?.Value; }
      set { XElement.SetAttributeValue("E", value); }
    }

    public XElement XElement { get; set; }

    public override string ToString() {
      return XElement.ToString();
    }

    // Return value and unit as a formatted string.
    public string GetValueUnit() {
      return (this.Value + " " + this.Unit?.ToLower()).Replace("f_i", "in");
    }

  }
}
