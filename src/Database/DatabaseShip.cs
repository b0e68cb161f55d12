using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.Database.Localization;
using UnityEngine;

namespace JALNERO.Database
{
  /// <summary>
  /// wrapper for shipStocks for components that want to use a combination of stock data and game data (eg ships in the starting fleet)
  /// </summary>
  public class DatabaseShip
  {
    public ShipStock shipStock;
    public ShipData shipData;

    /// <summary>
    /// Reads the game data straight from the stock, so shipStock must not be null here.
    /// </summary>
    public DatabaseShip(ShipStock shipStock)
    {
      this.shipStock = shipStock;
      shipData = shipStock.getGameData<ShipData>();
    }

    /// <summary>
    /// Uses the stock's name when there is a stock; otherwise falls back to the localized display
    /// name, with the raw displayName as default.
    /// </summary>
    public string getName()
    {
      if (shipStock != null)
      {
        return shipStock.getName();
      }

      return Localize.GetText(shipData.getTranslationKey("displayName"), shipData.displayName);
    }
  }
}
