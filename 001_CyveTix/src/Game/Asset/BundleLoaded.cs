using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.Asset
{
    /** Receive event when a bundle has loaded. */
    public delegate void BundleLoaded(string assetName, string variantName);
}
