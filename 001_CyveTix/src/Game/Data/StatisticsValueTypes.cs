using UnityEngine;
using System;

namespace CyveTix.Game.Data
{
    /**
     * Specifies which value (best / last) to return
     */ 
    public enum StatValue
    {
        Current,        //  The last value set
        Last,           //  Last set value (previous)
        Best,           //  Best value set
        Worst,          //  The worst value set (Sorted value)
    }

    /**
     * How values are sorted when set
     */ 
    [Serializable]
    public enum ValueSort
    {
        /// <summary>
        /// Unity stores this enum by its implicit integer value. Add members at the end, since
        /// reordering would change saved data.
        /// </summary>
        AlwaysReplace,      //  Replace value without sorting
        LowToHigh,          //  Sort values when setting from low to high
        HighToLow,          //  Sort values when setting from high to low
        Additive            //  Set value addtitive
    }

    /**
     * Decribs the value type
     */ 
    [Serializable]
    public enum ValueType
    {
        /// <summary>
        /// Stored as an integer like ValueSort, so new members go at the end.
        /// </summary>
        Integer,            //  Integer value
        Double,             //  Double value
        Time,               //  Time value used with stopwatch
    }

    /**
     * How the values will be calculated with each other when sorting
     */ 
    public enum ValueCalculation
    {
        None,           //  No calculation when adding
        Addition,       //  Add to current value + new value
        Subraction,     //  Subtract to current value - new value
        Multiplication, //  Multiply current value * new value
        Division,       //  Divide current value / new value
        Percentage,     //  Get the percetage of current value and add to new value
    }


    /**
     * Helps get a statistics value from a particular owner
     */ 
    public interface IStatisticsValueFinder
    {
        StatisticsValue Find( string id );
        /// <summary>
        /// Returns the same interface type, so owners can be nested and looked up in turn.
        /// </summary>
        IStatisticsValueFinder GetOwner();
    }
}
