/*
 * Holds one tracked statistic as five doubles: current, last, best, worst and, in slot 4, an empty
 * sentinel. Report merges a new number or duration into the first four slots following the sort
 * rule GameStatistics holds for this Id, and ignores values equal to the sentinel. Reads go
 * through GetValue, which sums the children of a group, and ToValue. ToValue may first combine two
 * other statistics found through Owner, then formats the result as number, integer or time text.
 * Only Id and Keys are serialized.
 */
using System;
using System.Collections.Generic;
using CyveTix.Game.Data;
using UnityEngine;

namespace CyveTix.Game.Data
{
	[System.Serializable]
	public class StatisticsValue
	{
		public string Id = "";

		[NonSerialized]
		public double[] Values = new double[5];
		
		[NonSerialized]
		public StatisticsValue Parent = null;

		[NonSerialized]
		public IStatisticsValueFinder Owner = null;
		
		/// <summary>
		/// When this list is not empty, GetValue sums the children's slots instead of reading
		/// Values.
		/// </summary>
		[NonSerialized]
		public List<StatisticsValue> Childs = new List<StatisticsValue>();

		[SerializeField]
		public List<KeyValuePair> Keys = new List<KeyValuePair>();

		public bool HasKey(string key)
		{
			if (!string.IsNullOrEmpty(key))
			{
				int i=0;
				for (i=0; i<Keys.Count;i++)
				{
					if (string.Equals(Keys[i].Key, key))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Linear search over Keys where the first match wins. An unknown, null or empty key gives
		/// an empty string.
		/// </summary>
		public string this[string key]
		{
			get
			{
				if (!string.IsNullOrEmpty(key))
				{
					int i=0;
					for (i=0; i<Keys.Count;i++)
					{
						if (string.Equals(Keys[i].Key, key))
						{
							return Keys[i].Value;
						}
					}
				}
				return "";
			}
		}

		/// <summary>
		/// Lookups go through Owner; without one, every calculated ToValue yields "Err".
		/// </summary>
		public StatisticsValue Find(string id)
		{
			if (Owner != null)
			{
				return Owner.Find(id);
			}
			return null;
		}
		
		/// <summary>
		/// Puts the four tracked slots back to the sentinel, so the next Report seeds best and
		/// worst again.
		/// </summary>
		public void Reset()
		{
			Values[0] = Values[4];
			Values[1] = Values[4];
			Values[2] = Values[4];
			Values[3] = Values[4];
		}		
		
		/// <summary>
		/// Id must have StatisticsData, because its Sort is read without a null check. A sort not
		/// listed here writes the values back unchanged.
		/// </summary>
		public void Report(double value)
		{
			double currentValue = Values[0];
			double lastValue = Values[1];
			double bestValue = Values[2];
			double worstValue = Values[3];
			double emptyValue = Values[4];
			StatisticsData dat = GameStatistics.GetStatisticsData(this.Id);
			switch(dat.Sort)
			{
				case ValueSort.AlwaysReplace:
				{
					if (!object.Equals(value,emptyValue))
					{
						currentValue = value;
						lastValue = value;
						bestValue = value;
						worstValue = value;
					}
				}break;
				
				case ValueSort.HighToLow:
				{
					if (!object.Equals(value,emptyValue))
					{
						// The test on the current value lets the first report set best and worst
						// whatever the sentinel is. Example: sentinel 0, then reports 5 and 3,
						// gives current 3, last 3, best 5, worst 3.
						if (value > bestValue || currentValue==emptyValue)
						{
							bestValue = value;
						}			
						if (value < worstValue || currentValue==emptyValue)
						{
							worstValue=value;
						}
						currentValue = value;
						lastValue = value;
					}
				}break;
				
				case ValueSort.LowToHigh:
				{
					if (!object.Equals(value,emptyValue))
					{
						// Lower is better here. Example: sentinel 0, then reports 5 and 3, gives
						// best 3 and worst 5.
						if (value < bestValue || currentValue==emptyValue)
						{
							bestValue = value;
						}			
						if (value > worstValue || currentValue==emptyValue)
						{
							worstValue=value;
						}
						currentValue = value;
						lastValue = value;
					}
				}break;
					
				case ValueSort.Additive:
				{
					if (!object.Equals(value,emptyValue))
					{
						// Current accumulates while the other slots hold only the latest report.
						// Example: reports 2 then 3 give current 5 and last 3.
						currentValue = currentValue + value;
						lastValue = value;
						bestValue = value;
						worstValue= value;
					}
				}break;
			}			
			Values[0] = currentValue;
			Values[1] = lastValue;
			Values[2] = bestValue;
			Values[3] = worstValue;
		}

		/// <summary>
		/// Same rules as the double overload. The value is compared with the sentinel as a double.
		/// </summary>
		public void Report(long value)
		{
			double currentValue = Values[0];
			double lastValue = Values[1];
			double bestValue = Values[2];
			double worstValue = Values[3];
			double emptyValue = Values[4];
			StatisticsData dat = GameStatistics.GetStatisticsData(this.Id);
			switch(dat.Sort)
			{
				case ValueSort.AlwaysReplace:
				{
					// The cast matters: object.Equals on a boxed long and a boxed double is always
					// false, so without it a value equal to the sentinel would not be skipped.
					if (!object.Equals((double)value,emptyValue))
					{
						currentValue = value;
						lastValue = value;
						bestValue = value;
						worstValue = value;
					}
				}break;
				
				case ValueSort.HighToLow:
				{
					if (!object.Equals((double)value,emptyValue))
					{
						if (value > bestValue || currentValue==emptyValue)
						{
							bestValue = value;
						}			
						if (value < worstValue || currentValue==emptyValue)
						{
							worstValue=value;
						}
						currentValue = value;
						lastValue = value;
					}
				}break;
				
				case ValueSort.LowToHigh:
				{
					if (!object.Equals((double)value,emptyValue))
					{
						if (value < bestValue || currentValue==emptyValue)
						{
							bestValue = value;
						}			
						if (value > worstValue || currentValue==emptyValue)
						{
							worstValue=value;
						}
						currentValue = value;
						lastValue = value;
					}
				}break;
					
				case ValueSort.Additive:
				{
					if (!object.Equals((double)value,emptyValue))
					{
						currentValue = currentValue + value;
						lastValue = value;
						bestValue = value;
						worstValue= value;
					}
				}break;
			}			
			Values[0] = currentValue;
			Values[1] = lastValue;
			Values[2] = bestValue;
			Values[3] = worstValue;
		}

		/// <summary>
		/// Unlike the numeric overloads, last takes the previous current instead of the new value,
		/// and every slot is stored as seconds. Example: current 10 s and a report of 12 s give
		/// last 10 s and current 12 s.
		/// </summary>
		public void Report(TimeSpan value)
		{
			TimeSpan currentValue = TimeSpan.FromSeconds(Values[0]);
			TimeSpan lastValue = TimeSpan.FromSeconds(Values[1]);
			TimeSpan bestValue = TimeSpan.FromSeconds(Values[2]);
			TimeSpan worstValue = TimeSpan.FromSeconds(Values[3]);
			TimeSpan emptyValue = TimeSpan.FromSeconds(Values[4]);
			StatisticsData dat = GameStatistics.GetStatisticsData(this.Id);
			switch(dat.Sort)
			{
				case ValueSort.AlwaysReplace:
				{
					if (!object.Equals(value,emptyValue))
					{
						lastValue = currentValue;
						currentValue = value;
						bestValue = value;
						worstValue = value;
					}
				}break;
				
				case ValueSort.HighToLow:
				{
					if (!object.Equals(value,emptyValue))
					{
						if (value > bestValue || currentValue==emptyValue)
						{
							bestValue = value;
						}			
						if (value < worstValue || currentValue==emptyValue)
						{
							worstValue=value;
						}						
						lastValue = currentValue;
						currentValue = value;
					}
				}break;
				
				case ValueSort.LowToHigh:
				{
					if (!object.Equals(value,emptyValue))
					{
						if (value < bestValue || currentValue==emptyValue)
						{
							bestValue = value;
						}			
						if (value > worstValue || currentValue==emptyValue)
						{
							worstValue=value;
						}
						lastValue = currentValue;
						currentValue = value;
					}
				}break;
					
				case ValueSort.Additive:
				{
					if (!object.Equals(value,emptyValue))
					{
						// last keeps the running total from before this report.
						lastValue = currentValue;
						currentValue = currentValue + value;
						bestValue = value;
						worstValue= value;
					}
				}break;
			}			
			Values[0] = currentValue.TotalSeconds;
			Values[1] = lastValue.TotalSeconds;
			Values[2] = bestValue.TotalSeconds;
			Values[3] = worstValue.TotalSeconds;
		}
		
		/// <summary>
		/// Double letters give the padded component and single letters give the floored total.
		/// Example: 90 s with "m:ss" gives "1:30", and "s" alone gives "90". Units are replaced
		/// longest first, so a literal letter in the format is also replaced. "t" gives tenths and
		/// "tt" hundredths.
		/// </summary>
		private string FormatTimeSpan(TimeSpan time,string format)
		{
			string s = format;
			if (format.Contains("dd"))
			{
				// "dd" gives the day component without zero padding.
				s = s.Replace("dd",time.Days.ToString());
			}
			else
			if (format.Contains("d"))
			{
				// Single letters use the total floored through float. Example: 1.5 days with "d"
				// gives "1".
				s = s.Replace("d",Mathf.FloorToInt((float)time.TotalDays).ToString());
			}
			
			if (format.Contains("hh"))
			{
				s = s.Replace("hh",time.Hours.ToString("00"));
			}
			else
			if (format.Contains("h"))
			{
				s = s.Replace("h",Mathf.FloorToInt((float)time.TotalHours).ToString());
			}
			
			if (format.Contains("mm"))
			{
				s = s.Replace("mm",time.Minutes.ToString("00"));
			}
			else
			if (format.Contains("m"))
			{
				s = s.Replace("m",Mathf.FloorToInt((float)time.TotalMinutes).ToString());
			}
			
			if (format.Contains("ss"))
			{
				s = s.Replace("ss",time.Seconds.ToString("00"));
			}else
			if (format.Contains("s"))
			{
				s = s.Replace("s",Mathf.FloorToInt((float)time.TotalSeconds).ToString());
			}
			
			if (format.Contains("tt"))
			{
				int hundredth = time.Milliseconds/10; // 2 digits, max is 99
				s = s.Replace("tt",hundredth.ToString("00"));
			}
			else
			if (format.Contains("t"))
			{
				int tenth = time.Milliseconds/100; // 1 digit, max is 9
				s = s.Replace("t",tenth.ToString());
			}
			
			return s;
		}

		/// <summary>
		/// Returns 0 when this Id has no StatisticsData. For a group, the same slot of each child
		/// is summed recursively; example: children whose current values are 3 and 4 give 7. An
		/// index outside 0–4 throws.
		/// </summary>
		public double GetValue(int index)
		{
			StatisticsData data = GameStatistics.GetStatisticsData(this.Id);
			if (data!=null)
			{
				if (Childs.Count==0)
				{
					// An empty array is replaced with five zeros before indexing.
					if (Values.Length==0)
					{
						Values = new double[5];
					}
					return Values[index];	
				}
				else
				{
					double group = 0.0f;
					foreach (StatisticsValue cd in Childs)
					{
						group += cd.GetValue(index);
					}
					return group;
				}
			}
			return 0.0f;
		}

		public double GetDoubleValue()
		{
			return GetValue(0);
		}

		/// <summary>
		/// Division and Percentage return 0 when b is zero or negative. Percentage is clamped to
		/// 0–100, so 3 of 4 gives 75 and 5 of 4 gives 100. Any other type, None included, returns
		/// a.
		/// </summary>
		public double Calculate(ValueCalculation type,double a,double b)
		{
			switch(type)
			{
				case ValueCalculation.Addition:
				{
					return a+b;
				}
				
				case ValueCalculation.Division:
				{
					if (b>0.0f)
					{
						return a/b;
					}else
					{
						return 0.0f;
					}
				}
				
				case ValueCalculation.Multiplication:
				{
					return a*b;
				}

				case ValueCalculation.Percentage:
				{
					if (b>0.0f)
					{
						return Mathf.Clamp((float)(a*100/b),0.0f,100.0f);
					}else
					{
						return 0.0f;
					}
				}
						
				case ValueCalculation.Subraction:
				{
					return a-b;
				}
			}
			
			return a;
		}

		/// <summary>
		/// Without a format, Double gives a whole number through "F0", and Time gives TimeSpan text
		/// such as "00:01:30" for 90. Integer rounds through Convert.ToInt64, which sends halves to
		/// the even neighbour, so 2.5 gives 2. An unlisted type gives an empty string.
		/// </summary>
		public string ConvertToValue(ValueType type,double value,string format)
		{
			string s = "";
			switch (type)
			{
				case ValueType.Double:
				{
					s = string.IsNullOrEmpty(format) ? value.ToString("F0") : value.ToString(format);
				}break;
					
				case ValueType.Time:
				{
					TimeSpan time = TimeSpan.FromSeconds(value);
					s = string.IsNullOrEmpty(format) ? time.ToString() : FormatTimeSpan(time,format);
				}break;

				case ValueType.Integer:
				{
					long l = System.Convert.ToInt64(value);
					s = string.IsNullOrEmpty(format) ? l.ToString() : l.ToString(format);
				}break;
			}	
			return s;
		}
	
		/// <summary>
		/// Gives "Err" when index is past the array, when this Id has no data, or when either
		/// operand cannot be found. With a calculation both operands are read at the same slot, so
		/// ToBestValue combines their best values.
		/// </summary>
		public string ToValue(int index)
		{
			string s = "Err";
			if (index<this.Values.Length)
			{
				StatisticsData data = GameStatistics.GetStatisticsData(this.Id);
				
				if (data!=null) 
				{
					if (data.CalculationType == ValueCalculation.None)
					{						
						s = ConvertToValue(data.ValueType,this.GetValue(index), data.Format);
					}
					else
					{
						StatisticsValue element_a = Find(data.ElementA);
						StatisticsValue element_b = Find(data.ElementB);
						if (element_a!=null && element_b!=null)
						{
							double result = Calculate(data.CalculationType,element_a.GetValue(index),element_b.GetValue(index));
							s = ConvertToValue(data.ValueType,result,data.Format);							
						}
					}
				}
			}	
			return s;
		}

		public string ToValue()
		{
			return ToValue(0);
		}
		public string ToLastValue()
		{
			return ToValue(1);						
		}
		
		public string ToBestValue()
		{
			return ToValue(2);
		}
		
		public string ToWorstValue()
		{
			return ToValue(3);
		}
		
		/// <summary>
		/// Copies Id and the key names only. Key values are left unset, Values start as zeros, and
		/// Parent, Owner and Childs are not copied.
		/// </summary>
		public static StatisticsValue Duplicate(StatisticsValue a)
		{
			StatisticsValue n = new StatisticsValue {Id  = a.Id};			
			for (int i=0; i<a.Keys.Count; i++)
			{
				n.Keys.Add(new KeyValuePair {Key = a.Keys[i].Key});
			}
			return n;
		}
		
		/// <summary>
		/// Prints slots 0–3 and leaves out the sentinel.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[{0},{1},{2},{3}]",this.Values[0],this.Values[1],this.Values[2],this.Values[3]);
		}
	}
}
