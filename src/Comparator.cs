/*
 * Evaluates a single comparison of a value against a stored threshold, or combines several
 * comparisons with All or Any logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Comparator<T>
{
    public CompareOperator Operator;
    public T Value;

    public bool IsMet(T other)
    {
        // The argument is the left operand, so Greater means other > Value. For example, with
        // Value 5, IsMet(7) under Greater is true.
        var compareResult = Comparer<T>.Default.Compare(other, Value);
        switch (this.Operator)
        {
            case CompareOperator.Equal:
                return compareResult == 0;
            case CompareOperator.Greater:
                return compareResult > 0;
            case CompareOperator.GreaterOrEqual:
                return compareResult >= 0;
            case CompareOperator.Less:
                return compareResult < 0;
            case CompareOperator.LessOrEqual:
                return compareResult <= 0;
            default:
                // Enum values outside the five handled operators throw here.
                throw new InvalidOperationException();
        }
    }
}

/// <summary>
/// Combines several Comparator instances over the same input.
/// </summary>
public class MultipleComparator<T>
{
    private enum Logic
    {
        All,
        Any,
    }
    
    [SerializeField] private Logic ComparatorLogic; 
    [SerializeField] private Comparator<T>[] Comparators;
    
    public bool IsMet(T other)
    {
        // A null or empty list counts as not met, even under All, where LINQ's All would return
        // true for an empty set.
        if(Comparators == null || !Comparators.Any())
            return false;
        
        switch (ComparatorLogic)
        {
            case Logic.All:
                // LINQ stops at the first comparator that fails, and Any below stops at the first
                // that passes.
                return Comparators.All(c => c.IsMet(other));
            case Logic.Any:
                return Comparators.Any(c => c.IsMet(other));
            default:
                throw new Exception("Not Implemented");
        }
    }
}
