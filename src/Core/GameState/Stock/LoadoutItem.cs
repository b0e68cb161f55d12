/*
 * Pairs a game data entry with the ship port number it is attached to.
 */
using JALNERO.Data;

namespace JALNERO.Core.GameState.Stock

{
    public class LoadoutItem
    {
        public GameDataGlobal item;
        public int portNumber;
    }
}
