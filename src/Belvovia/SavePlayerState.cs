/*
 * Holds state shapes used for saving. StateDataBase writes itself as JSON under its Key through
 * Persistence and reads it back in place. StudioStateData groups UniRx reactive values describing
 * one studio. A subclass must set Key before either call.
 */
using static Belvovia.Database;
using Belvovia.Mechanics;
using System;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    public class PlayerStateData
    {

    }

    public class StateDataBase
    {
        protected string Key { get; set; }

        public void Save()
        {
            // JsonUtility writes only serializable fields, so the Key property is not part of the
            // stored text.
            Persistence.SaveToString(JsonUtility.ToJson(this), Key);
        }

        public void Load()
        {
            // Overwrites this instance in place. Fields missing from the stored JSON keep their
            // current values.
            JsonUtility.FromJsonOverwrite(Persistence.LoadFromString<string>(Key), this);
        }
    }

    [Serializable]
    public class StudioStateData
    {
        public FloatReactiveProperty coinDelta;
        public FloatReactiveProperty durationProgress;
        public FloatReactiveProperty durationTime;
        public DoubleReactiveProperty incomeByDirector;
        public IntReactiveProperty status;
        public IntReactiveProperty[] featuring;
        public StringReactiveProperty genre;
        public BoolReactiveProperty unlockStudio;
        public DateTime finishMovieDuration;
    }
}
