using UnityEngine;
using RSG;
using CyveTix.Game.Asset;

namespace CyveTix.Game.CrossPromotion
{
    /** Event for the cross promotions being updated. */
    public delegate void CrossPromoUpdated();
}
