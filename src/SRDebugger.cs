using UnityEngine;

using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using SRDebugger;
using Belvovia;
using static Belvovia.Database;
using Belvovia.PopUp;
using UniRx;

/// <summary>
/// Singleton Model
/// </summary>
public class SROptions
{
    [Category("General")]
    public void CheckBalancingVersion()
    {
        Debug.Log("Balancing Version: " + BalancingVersion.balancingVersion);
    }

    // ----------- CHEAT MENU -----------
    PlayerPersistence player { get { return PlayerPersistence.Instance; } }

    private void OnValueChanged(string n, object newValue)
    {
        OnPropertyChanged(n);
    }

    [Category("Cheat Level Up")]
    [DisplayName("Level Up")]
    public void LevelUp()
    {
        player.LevelUp();
    }

    private double Coin = 5000;
    [Category("Cheat Coin")]
    [DisplayName("Coin Amount")]
    [Increment(100)]
    public double CoinAmount
    {
        get
        {
            return this.Coin;
        }
        set
        {
            OnValueChanged("CoinAmount", value);

            this.Coin = value;
        }
    }

    private double Gem = 5000;
    [Category("Cheat Gem")]
    [DisplayName("Gem Amount")]
    [Increment(100)]
    public double GemAmount
    {
        get
        {
            return this.Gem;
        }
        set
        {
            OnValueChanged("GemAmount", value);

            this.Gem = value;
        }
    }

    private double StarPoint = 5000;
    [Category("Cheat Star Point")]
    [DisplayName("Star Point Amount")]
    [Increment(100)]
    public double StarAmount
    {
        get
        {
            return this.StarPoint;
        }
        set
        {
            OnValueChanged("StarAmount", value);

            this.StarPoint = value;
        }
    }

    private double GoldenTicket = 5000;
    [Category("Cheat Golden Ticket")]
    [DisplayName("Golden Ticket Amount")]
    [Increment(100)]
    public double TicketAmount
    {
        get
        {
            return this.GoldenTicket;
        }
        set
        {
            OnValueChanged("TicketAmount", value);

            this.GoldenTicket = value;
        }
    }

    [Category("Cheat Coin")]
    [DisplayName("Add Coin")]
    [Sort(2)]
    public void AddCoin()
    {
        player.coin.Value += Coin;
    }

    [Category("Cheat Gem")]
    [DisplayName("Add Gem")]
    [Sort(2)]
    public void AddGem()
    {
        player.gem.Value += Gem;
    }

    [Category("Cheat Star Point")]
    [DisplayName("Add Star Point")]
    [Sort(2)]
    public void AddStar()
    {
        player.starPoint.Value += StarPoint;
    }

    [Category("Cheat Golden Ticket")]
    [DisplayName("Add Golden Ticket")]
    [Sort(2)]
    public void AddGoldenTicket()
    {
        player.goldenTicket.Value += GoldenTicket;
    }

    // ----------- CLOUD MENU -----------

    [Category("Cloud Save")]
    public void UploadSaveData()
    {
        PersistenceManager.Instance.UploadUserData();
    }

    [Category("Cloud Save")]
    public void DownloadSaveData()
    {
        PersistenceManager.Instance.DownloadUserData();
    }

    [Category("Cloud Save")]
    public void PrintDownloadedSaveData()
    {
        PersistenceManager.Instance.PrintDownloadedData();
    }

    [Category("Cloud Save")]
    public void PrintObjectID()
    {
        Debug.Log("Object ID: " + Parse.ParseUser.CurrentUser.ObjectId);
    }

    [Category("Cloud Save")]
    public void ResolveConflict()
    {
        PersistenceManager.Instance.CompareSaveData();
    }

    #region Singleton Implementation

    /// <summary>
    /// Gets the current instance of the settings object.
    /// </summary>
    public static SROptions Current
    {
        get { return _current; }
    }
    private static readonly SROptions _current = new SROptions();

    #endregion

    #region Attributes

    /// <summary>
    /// Indicates that this property displays a range selector in the UI
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        /// <summary>
        /// Max value <see cref="double.NaN" /> indicates infinity.
        /// </summary>
        public readonly double Max;

        /// <summary>
        /// Min value <see cref="double.NaN" /> indicates -infinity.
        /// </summary>
        public readonly double Min;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberRangeAttribute" /> class.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// Allows the control to generate buttons that increment and decrement
    /// the value by the given amount.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        /// <summary>
        /// Increment amount.
        /// </summary>
        public readonly double Increment;

        /// <summary>
        /// Initializes a new instance of the <see cref="IncrementAttribute" /> class.
        /// </summary>
        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        /// <summary>
        /// Sort priority.
        /// </summary>
        public readonly int SortPriority;
        /// <summary>
        /// Initializes a new instance of the <see cref="SortAttribute" /> class.
        /// </summary>
        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Display name.
        /// </summary>
        public readonly string Name;
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayNameAttribute" /> class.
        /// </summary>
        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    #endregion

    public event SROptionsPropertyChanged PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }
}
