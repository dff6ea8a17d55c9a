/*
 * Empty serializable model with only a parameterless constructor; it holds no data.
 */
using System;

namespace MultiPlug.Extension.Models
{
    [Serializable]
    public class EvaluationModel
    {
        public EvaluationModel() { }
    }
}
