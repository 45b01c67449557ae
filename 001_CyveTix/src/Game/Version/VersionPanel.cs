/*
 * Dialog subclass that sets DoNotClose before base Init runs. OpenUpdate opens the store update
 * link when OpenUpdateLink allows it, then quits the application.
 */
using UnityEngine;
using CyveTix.Game.UI;
using System;
using CyveTix.Game.Version;

namespace CyveTix.Game.Version
{
    public class VersionPanel : UISimpleDialog
    {
        public override void Init()
        {
            DoNotClose = true;
            base.Init();
        }

        public void OpenUpdate()
        {
            VersionManager.OpenUpdateLink();
            Application.Quit();
        }
    }
}
