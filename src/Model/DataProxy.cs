using DE.Model.VO;
using DE.Model.Utils;

namespace DE.Model
{
  /// <summary>
  /// Base class for Data Proxy. <br />
  /// Data Proxy should have only one instance. 
  /// </summary>
  public abstract class DataProxy
  {
    protected VO.ValueObjectBase _data;
    
    /// <summary>
    /// Write-only: subclasses read the value through _data.
    /// </summary>
    public VO.ValueObjectBase Data
    {
      set { this._data = value; }
    }

  }
}
