using System;
using Kernel;
using Kernel.Data;
using Kernel.Description;

namespace Example
{
    /// <summary>A pipe: the length of its sections is calculated</summary>
    [RealisationOf("Pipe")]
    public class Pipe : DMObject
    {
        public Pipe(DMObjectList aList) : base(aList)
        {
        }

        public object GetTotalLength()
        {
            return Childs("Pipe_Sections").SumDouble("Length", true);
        }
    }

    /// <summary>
    /// The sections must fit into the pipe (the rule takes a pipe or its list of sections); a pipe
    /// too short is made as long as they are
    /// </summary>
    [RealisationOf("SectionsFit")]
    public class SectionsFit : CustomBusinessRule
    {
        private static Pipe GetPipe(object aDataSource)
        {
            return aDataSource as Pipe ?? (Pipe)((DMObjectList)aDataSource).Owner;
        }

        public override bool Check(BusinessRule aBusinessRule, object aDataSource)
        {
            Pipe lPipe = GetPipe(aDataSource);
            return (double)lPipe.GetValue("TotalLength", true) <= (double)lPipe.GetValue("Length", true);
        }

        public override string GetMessage(BusinessRule aBusinessRule, object aDataSource)
        {
            return string.Format("The sections of {0} are longer than the pipe", GetPipe(aDataSource));
        }

        public override bool CanCorrect(BusinessRule aBusinessRule, object aDataSource)
        {
            return true;
        }

        public override void Correct(BusinessRule aBusinessRule, object aDataSource)
        {
            Pipe lPipe = GetPipe(aDataSource);
            lPipe.SetValue(lPipe.Descriptor.Attributes["Length"], lPipe.GetValue("TotalLength", true), true);
        }
    }

    /// <summary>Where each section of the pipe starts and ends, calculated when read</summary>
    [RealisationOf("Pipe_Summary")]
    public class PipeSummary : DMCalcObjectList
    {
        public PipeSummary(DataManager aDataManager, DMObject aOwner, RelationShip aDescriptor)
            : base(aDataManager, aOwner, aDescriptor)
        {
        }

        protected override void InternalCalculate()
        {
            double lStart = 0;
            foreach (DMObject lSection in Owner.Childs("Pipe_Sections"))
            {
                double? lLength = lSection.GetDouble("Length", true);
                if (lLength == null)
                    throw new ApplicationException(string.Format("Section {0} has no length", lSection.GetValue("Position")));
                DMObject lLine = New();
                lLine.SetValue(lLine.Descriptor.Attributes["Start"], lStart, true);
                lStart += lLength.Value;
                lLine.SetValue(lLine.Descriptor.Attributes["End"], lStart, true);
            }
        }
    }
}
