/*
 * Condition operators for AI transitions; inside this namespace it takes precedence over the
 * global byte-backed EConditionType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace VeldeTra.ProjectHolo.AI
{
    public enum EConditionType
    {
        Equal,
        NotEqual,
        Greater,
        Lesser,
    }
}
