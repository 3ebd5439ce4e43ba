/*
 * Decides between cloud and device saves from a list of value pairs, stopping at the first pair
 * that differs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvovia {
public class ConflictComparerModel {
    public string keyName;
    public double cloudVar;
    public double deviceVar;

    public ConflictComparerModel(double cloudVar, double deviceVar, string keyName) {
        this.cloudVar = cloudVar;
        this.deviceVar = deviceVar;
        this.keyName = keyName;
    } 
}

public static class ConflictResolver {
    /// <summary>
    /// Returns the double CompareTo result of the first unequal pair: positive means the cloud
    /// value is larger, negative means the device value is larger. For example, [(5,5), (7,3)]
    /// returns a positive value from the second pair. An empty list, or one where every pair is
    /// equal, logs an error and returns 0.
    /// </summary>
    public static int Resolve(List<ConflictComparerModel> comparisonList) {
        int result = 0;
        for(int i = 0; i < comparisonList.Count; i++) {
            ConflictComparerModel comparison = comparisonList[i];
            result = comparison.cloudVar.CompareTo(comparison.deviceVar);
            if(result != 0) {
                Debug.LogFormat("Compare stop, result: {0} from {1}", result, comparison.keyName);
                return result;
            }
        }
        Debug.LogError("Comparison return 0. This should not reach here...");
        return result;
    }
}
}
