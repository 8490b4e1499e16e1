/*
 * Integer index list; Init resets its entries with SetValuesTo(-1) and SetIndex overwrites an
 * existing slot.
 */
using System.Collections.Generic;
using LorriMex;

public class RLinkIndexes : List<int> {
    public RLinkIndexes() {
    }
    public void Init() {
        this.SetValuesTo(-1);
    }
    public void SetIndex(int i, int index) {
        this[i] = index;
    }
}
