/*
 * Crate store contract: crate data and purchase results both arrive through callbacks.
 */
using System;
using System.Collections.Generic;

public interface IStoreCrateController
{
    void GetStoreCrateData(Action<Dictionary<string, StoreCrateData>> onReceiveCrateData);
    void BuyCrate(string crateName, Action<string> onCrateBuyComplete);
}
