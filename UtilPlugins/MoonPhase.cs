using System;
using System.Collections.Generic;
namespace UtilPlugins {
    using ThrottleLauncher.PluginFrameWork;
    using Microsoft.WindowsMobile.Status;

    public class MoonPhase:DataSource{        
        private SystemState date;
        public override void Init(Dictionary<string,string> arguments){
            // Recompute whenever the local clock changes, so the published phase follows the date.
            date=new SystemState(SystemProperty.DateTimeLocal);
            date.Changed+=new ChangeEventHandler(date_Changed);            
            UpdatePhase();
        }
        void date_Changed(object sender, ChangeEventArgs args) {
            UpdatePhase();
        }
        public void UpdatePhase(){
            DateTime now=DateTime.Now.ToUniversalTime();
            int day=now.Day;
            int month=now.Month;
            int year=now.Year;
            // January and February are counted as months 13 and 14 of the previous year, so the
            // month term keeps growing across the year boundary.
            if(month<3){
                year--;
                month+=12;
            }
            ++month;
		    double c=365.25*year;
		    double e=30.6*month;
		    double jd=c+e+day-694039.09;          //jd is total days elapsed
		    jd/=29.53;				               //divide by the moon cycle
		    int b=(int)System.Math.Floor(jd);   //int(jd) -> b, take integer part of jd
		    jd-=b;                                //subtract integer part to leave fractional part of original jd
		    // For example, a leftover fraction of 0.5 gives 14.0, which rounds to phase 14.
		    // Fractions near 1 round to 28, which is wrapped to 0 below.
		    double ag=jd*28;			        //scale the fraction to the 28 phase steps
		    int phase=(int)System.Math.Round(ag);	//calculate phase
		    if(phase>27){phase=0;}
            if(phase<0){phase=0;}
            Store.Set(0,"phase",phase.ToString());
            Store.Commit();
        }                
    }
}
