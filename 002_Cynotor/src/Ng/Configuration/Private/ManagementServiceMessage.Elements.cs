/*
 * Declares the information elements a management service message can carry. CMessage's constructor
 * finds these IE-typed fields by reflection, creates any that are null, and Encode writes only
 * those marked present.
 */
using Cynotor.Ng.Messaging;

namespace Cynotor.Ng.Configuration.Private
{
    public partial class ManagementServiceMessage : CMessage
    {
        public MessageType CMessageType;

        public CIEArray<RegisterElement> arrRegister;
        public CIEArray<IntDataElement> arrIntData;
        public CIEArray<StringDataElement> arrStringData;
        public CIEArray<KeyDataElement> arrKeyData;

        public Initial CInitial;
        public ApplicationInfo CApplicationInfo;

        public MessageInfo CMessageInfo;
        public Result ieResult;
        public Key ieKey;

        public LevelCount ieLevelCount;
    }
}
