/*
 * An unchanging pair of a step number and a storyboard type that compares by value, so two
 * separately built instances with the same pair are equal. Equals returns false for null or for an
 * object of another type. Equal pairs always give equal hash codes.
 */
using System;
using TitlePluginsInterfaces;

namespace StaticTablePlugin
{
    class StepStoryboardDesc : IEquatable<StepStoryboardDesc>
    {
        private int _stepNum;
        private TitleWindowStoryboardTypes _sbType;
        public int StepNum => _stepNum;
        public TitleWindowStoryboardTypes SbType => _sbType;

        public StepStoryboardDesc(int stepNum, TitleWindowStoryboardTypes sbType)
        {
            _stepNum = stepNum;
            _sbType = sbType;
        }

        public override bool Equals(object obj)
        {
            var desc = obj as StepStoryboardDesc;
            return Equals(desc);
        }

        public override int GetHashCode()
        {
            // XOR of the step number and the enum's underlying value; (2, StepSb) and (5,
            // AppearanceSb) both give 2^5 = 7, a clash that Equals then resolves.
            return _stepNum.GetHashCode() ^ _sbType.GetHashCode();
        }

        public bool Equals(StepStoryboardDesc other)
        {
            return !ReferenceEquals(other, null) && _stepNum == other._stepNum && _sbType == other._sbType;
        }
    }
}
