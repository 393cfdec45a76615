/*
 * Pairs a SystemFunctionType with a list of integer coefficients, either none, given as arguments,
 * or copied element by element from a list. Each instance fills its own coef list, so later
 * changes to the caller's list do not reach it.
 */
using System.Collections.Generic;

public class SystemOrderFunctionUnit{
    public SystemFunctionType funType;
    public List<int> coef = new List<int>();
    private void Init() {
        coef.Clear();
    }

    public SystemOrderFunctionUnit(SystemFunctionType funType1) {
        Init();
        funType = funType1;
    }

    public SystemOrderFunctionUnit(SystemFunctionType funType1, params int[] coefList) {
        Init();
        funType = funType1;
        for (int j1 = 1; j1 <= coefList.Length; j1++){
          coef.Add(coefList[j1-1]);  
        }
    }

    public SystemOrderFunctionUnit(SystemFunctionType funType1, List<int> coefList) {
        Init();
        funType = funType1;
        for (int j1 = 1; j1 <= coefList.Count; j1++){
          coef.Add(coefList[j1-1]);  
        }
    }
}
