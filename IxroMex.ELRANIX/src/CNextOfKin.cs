/*
 * Holds one next-of-kin record as a flat set of public settable properties with no behaviour of
 * its own. The properties fall into groups: identity papers, birth and sex, relationship and
 * marriage, address and phones, work, family flags, tax and medical eligibility, disability and
 * schooling, workflow state and an attachment. The lower-case names stay exactly as written, so a
 * serializer that matches by name maps each one to a key of the same spelling. NOKLabelWId repeats
 * this set except lastSchoolingdate, so copying a record onto a label carries every field but that
 * one.
 */
namespace IxroMex.ELRANIX
{
    /// <summary>
    /// One next-of-kin record. The codes the pages compare with numbers are ints; everything else
    /// is kept as the string it came as. Dates are "yyyy-MM-dd".
    /// </summary>
    public class CNextOfKin
    {
        public int nonok { get; set; }
        public string nokname { get; set; }
        public string preferredname { get; set; }
        public string icnew { get; set; }
        public string icold { get; set; }
        public string iccolor { get; set; }
        public string iccolordesc { get; set; }
        public string passportno { get; set; }
        public string birthcertno { get; set; }
        public string incometaxno { get; set; }
        public string incometaxbranch { get; set; }

        /// <summary>
        /// The birth date stays a string, like every other date here, so a blank or missing date is
        /// kept as it came and parsing is left to whoever reads it.
        /// </summary>
        public string nokdob { get; set; }
        /// <summary>
        /// 1 is male, 2 female.
        /// </summary>
        public int noksex { get; set; }
        /// <summary>
        /// These are texts shown beside the noksex code. Nothing in this class keeps them in step
        /// with noksex, so changing the code alone leaves them stale.
        /// </summary>
        public string noksexdesc { get; set; }
        public string noksexshortdesc { get; set; }

        /// <summary>
        /// Codes sit next to their descriptions as pairs, such as relationship and relationshipdesc
        /// or marriedcode and marriedcodedesc. Update both halves of a pair together.
        /// </summary>
        public string relationship { get; set; }
        public string relationshipdesc { get; set; }
        public string rtype { get; set; }
        public string marriedcode { get; set; }
        public string marriedcodedesc { get; set; }
        public string nokmaritalstatus { get; set; }
        public string marriagedate { get; set; }
        public string divorcedate { get; set; }
        public string deceaseddate { get; set; }

        public string nokaddress { get; set; }
        public string nokaddress2 { get; set; }
        public string nokaddress3 { get; set; }
        public string nokpostcode { get; set; }
        public string nokcity { get; set; }
        public string nokstate { get; set; }
        public string nokstatedesc { get; set; }
        public string nokcountry { get; set; }
        public string nokcountrydesc { get; set; }
        public string nokphone { get; set; }
        public string nokphone2 { get; set; }
        public string nokhandphone { get; set; }
        public string nokhandphone2 { get; set; }
        public string nokofficephone { get; set; }
        public string nokofficedirectline { get; set; }

        public string workingstatus { get; set; }
        public string positiontitle { get; set; }
        public string nokstaffno { get; set; }
        public string nokemployer { get; set; }

        /// <summary>
        /// These flags are strings, not bools or ints, so tests against them must compare text.
        /// </summary>
        public string isemercontact { get; set; }
        public string isprimaryspouse { get; set; }
        public string isimmediatefamily { get; set; }
        public string isdependent { get; set; }
        public string isspouse { get; set; }
        public string isparent { get; set; }

        /// <summary>
        /// The tax relief month and year are two separate strings, not one date.
        /// </summary>
        public string taxreliefmonth { get; set; }
        public string taxreliefyear { get; set; }
        public string childtaxrelief { get; set; }
        public string medicalele { get; set; }
        public string medicalelistartdate { get; set; }
        public string medicalelienddate { get; set; }
        public string eligiblewelfare { get; set; }

        /// <summary>
        /// 0 is no, 1 is yes.
        /// </summary>
        public int childdisable { get; set; }
        public string disabilityDesc { get; set; }
        /// <summary>
        /// spousedisable is a string, while childdisable above is an int with 0 or 1. The two must
        /// be compared differently.
        /// </summary>
        public string spousedisable { get; set; }
        public string schooling { get; set; }
        /// <summary>
        /// 0 is not applicable, 1 local, 2 overseas.
        /// </summary>
        public int tertiaryeducation { get; set; }
        /// <summary>
        /// NOKLabelWId has no property for this one, so it is not copied onto the label.
        /// </summary>
        public string lastSchoolingdate { get; set; }

        /// <summary>
        /// 0 means no change is waiting, so the record can be edited.
        /// </summary>
        public int wfid { get; set; }
        /// <summary>
        /// 1 means a change is pending with HR Admin.
        /// </summary>
        public int wfstatus { get; set; }
        public string autoupdate { get; set; }
        public string history { get; set; }

        /// <summary>
        /// The attachment's name and its MIME type. CreateFileContent in GETMultipartWebRequest
        /// takes the same two values when it builds an upload part.
        /// </summary>
        public string filename { get; set; }
        public string contenttype { get; set; }
    }
}
