/*
 * Base for stock items plugged into a numbered port on a ship: it stores that link and, on attach,
 * copies the ship's status and faction onto the item.
 */
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock
{
	public abstract class StockItemAttachable : StockItem, IStockAttachment, IStock<IStockAttachment>
	{
        private int portNumber = -1; //port on ship that this is plugged into
        private ShipStock attachedTo;

        public void setAttachedShip(ShipStock ship, int portNum)
        {
            attachedTo = ship;
            portNumber = portNum;
            setStatus(ship.getStatus());
            setFaction(ship.getFaction());
        }

        /// <summary>
        /// Asks the owning ship to detach this port before the base destroy runs; an unattached
        /// item goes straight to the base destroy.
        /// </summary>
        public override void destroy()
        {
            if (attachedTo != null)
            {
                attachedTo.detachItem(portNumber);
            }
            base.destroy();
        }

        public void unsetAttachedShip()
        {
            attachedTo = null;
            portNumber = -1;
            setStatus(StockItemStatus.Storage);
        }

        public ShipStock getAttachedShip()
        {
            return attachedTo;
        }

        public int getAttachedShipPort()
        {
            return portNumber;
        }

        /// <summary>
        /// Marks the item Active without creating any object; subclasses override this to spawn or
        /// to skip it.
        /// </summary>
        public virtual GameObject addToScene(SceneAddMethod method = SceneAddMethod.AtPosition)
        {
            setStatus(StockItemStatus.Active);
            return null;
        }
        
        public virtual void erase()
        {
            
        }
    }
}
