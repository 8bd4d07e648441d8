/*
 * Converts between .NET values and the nested MessageBody tree used for SECS items, and supplies
 * naming helpers for format codes and message identifiers. ObjToMessage walks an object, asks
 * TypeToFormatCode for each runtime type, and either wraps the value as a single item or recurses
 * through an IList into SubMessageBody. MessageToObject walks the tree back, producing a
 * List<object> for bodies that have children and the raw Message otherwise. ByteToBinMessage
 * builds a one-byte Bin item directly. CmdComment maps keys of the form "S{stream}F{function}" to
 * message titles; it has no stream 11 keys and no S18F0 key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SCADA.SECS
{
    /// <summary>
    /// SECS 扩展类
    /// </summary>
    public static class SECSEx
    {
        /// <summary>
        /// Type to format code
        /// </summary>
        public static SECSFormatCode TypeToFormatCode(this Type type)
        {
            // HSMS 不支持Bit类型, Bit类型用Bin表示, Bin表示二进制码，对应于 List<byte>这种类型
            if (type == typeof(List<byte>)) return SECSFormatCode.Bin;
            // SECS2000 支持列表功能 
            else if (typeof(IList).IsAssignableFrom(type)) return SECSFormatCode.List;
            // 匹配SecsFormatCode 类中的常见类型,
            else if (Enum.TryParse(type.Name, out SECSFormatCode formatCode)) return formatCode;
            // Reached only when none of the three checks above matched. The List<byte> test must
            // come before the IList test, because List<byte> implements IList and would otherwise
            // be classed as a List item. Any other list type maps to List, including arrays such
            // as byte[], which implement IList even though their Name is "Byte[]". The last check
            // matches the CLR type name against enum member names case-sensitively, e.g.
            // typeof(int).Name is "Int32" and typeof(string).Name is "String", so a type whose
            // Name matches no member ends up here.
            throw new Exception($"{type.FullName} 不是 SECS支持的数据类型");
        }

        /// <summary>
        /// 将Byte 转成Bin 消息体
        /// </summary>
        public static MessageBody ByteToBinMessage(this Byte b)
        {
            // Produces a Bin item whose payload is a List<byte> of length one, the same payload
            // type TypeToFormatCode assigns Bin to. A single byte 0x1F therefore travels as a
            // one-element binary item, whereas a boxed byte passed to ObjToMessage would be
            // matched by its type name "Byte" and get the Byte code instead.
            return new MessageBody()
            {
                FormatCode = SECSFormatCode.Bin,
                Message = new List<byte>() { b }
            };
        }

        /// <summary>
        /// 将复杂对象转成 SECS消息体对象
        /// </summary>
        /// <returns>返回 消息体对象</returns>
        public static MessageBody ObjToMessage(this object obj)
        {
            // A null input yields a null body, not an empty one. Inside the list loop below, this
            // adds a null entry to SubMessageBody, and an S10F3 whose Text is null gets a null
            // second item.
            if (obj == null) return null;
            // Uses the runtime type, so a value declared as object but holding a List<int> is
            // still classified as a list. Unsupported types throw from TypeToFormatCode. Because
            // this call repeats for every element during recursion, one unsupported element
            // anywhere in a nested list aborts the whole conversion.
            SECSFormatCode formatCode = obj.GetType().TypeToFormatCode();
            // A code whose numeric value is 0 is handled as the container case: an IList is
            // expanded into child bodies, and anything else gets an empty body. Any other code
            // stores obj itself as Message, so the body holds a reference to a list such as
            // List<byte> rather than a copy.
            if (formatCode == 0)
            {
                // The IList pattern decides between expansion and an empty body; the format code
                // alone does not.
                if (obj is IList list)
                {
                    // Children are collected in list order, so the item order on the wire follows
                    // the list's enumeration order.
                    List<MessageBody> messageBodies = new List<MessageBody>();
                    // Iterates the non-generic IList, so value-type elements arrive boxed and each
                    // element's own runtime type picks its code. A nested list that reaches this
                    // branch again becomes a nested body.
                    foreach (var item in list)
                        messageBodies.Add(item.ObjToMessage());
                    // Only SubMessageBody is set; FormatCode and Message keep their MessageBody
                    // defaults. An empty list produces a body with zero children.
                    return new MessageBody() { SubMessageBody = messageBodies };
                }
                else return new MessageBody();
            }
            
            else return new MessageBody() { FormatCode = formatCode, Message = obj };

            
        }

        /// <summary>
        /// 消息体转对象
        /// </summary>
        /// <returns>返回 基本数据类型 或 List<object> 类型</returns>
        public static object MessageToObject(this MessageBody messageBody)
        {
            // Reads only the tree shape, not FormatCode: whether a body has children decides
            // between a list and a leaf value.
            object obj = null;
            // A null SubMessageBody makes the lifted comparison null > 0, which is false, so a
            // body with null or zero children returns Message unchanged. As a result, a list that
            // was encoded with no children comes back as whatever Message holds, not as an empty
            // list.
            if (messageBody.SubMessageBody?.Count > 0)
            {
                // Element types are not restored. A list expanded by ObjToMessage comes back as a
                // List<object> of the children's values, so a List<int> is returned as a
                // List<object> of boxed ints.
                obj = new List<object>();
                // Recurses depth-first in child order, so the nesting of the result mirrors the
                // nesting of the body tree.
                foreach (MessageBody item in messageBody.SubMessageBody)
                    ((List<object>)obj).Add(item.MessageToObject());
            }
            else obj = messageBody.Message;
            
            // Returns null when the body has no children and a null Message.
            return obj;
        }


        /// <summary>
        ///SECSFormatCode 字符串
        /// </summary>
        public static string ToString(this SECSFormatCode code)
        {
            // Because this is an extension method named ToString, code.ToString() binds to the
            // enum's own instance ToString, which returns the member name. This mapping runs only
            // when it is called explicitly as SECSEx.ToString(code).
            switch (code)
            {
                // Containers, binary and text get one-letter names: List gives L, Bin gives B,
                // String gives A, and JIS8 gives J. Boolean is the only code spelled out in full.
                case SECSFormatCode.List:return "L";  
                case SECSFormatCode.Bin: return "B";
                case SECSFormatCode.Boolean: return "BOOLEAN";
                case SECSFormatCode.String : return "A";
                case SECSFormatCode.JIS8:return "J";
                case SECSFormatCode.Int64: return "I8";
                case SECSFormatCode.SByte: return "I1";
                case SECSFormatCode.Int16: return "I2";
                case SECSFormatCode.Int32: return "I4";
                // Floating-point codes map to F plus their width in bytes: Double gives F8 and
                // Float gives F4.
                case SECSFormatCode.Double: return "F8";
                case SECSFormatCode.Float: return "F4";
                case SECSFormatCode.UInt64: return "U8";
                // Byte counts as unsigned here and gives U1, while SByte gives I1. The remaining
                // unsigned codes follow the same width rule, e.g. UInt32 gives U4.
                case SECSFormatCode.Byte: return "U1";
                case SECSFormatCode.UInt16: return "U2";
                case SECSFormatCode.UInt32: return "U4";
            }

            // Any value outside the fifteen cases above, including an undefined numeric enum
            // value, returns "Error" instead of throwing.
            return "Error";
        }
        /// <summary>
        /// 注释
        /// </summary>
        internal static Dictionary<string, string> CmdComment { get; set; } = new Dictionary<string, string>()
        {
            { "S1F0","Abort Transaction (S1F0)" },
            { "S1F1","Are You There Request (R)" },
            { "S1F2","On Line Data (D)" },
            { "S1F3","Selected Equipment Status Request(SSR)" },
            { "S1F4","Selected Equipment Status Data (SSD)" },
            { "S1F5","Formatted Status Request (FSR)" },
            { "S1F6","Formatted Status Data (FSD)" },
            { "S1F7","Fixed Form Request (FFR)" },
            { "S1F8","Fixed Form Data (FFD)" },
            { "S1F9","Material Transfer Status Request (TSR)" },
            { "S1F10","Material Transfer Status Data (TSD)" },
            { "S1F11","Status Variable NameList Request(SVNR)" },
            { "S1F12","Status Variable NameList Reply(SVNRR)" },
            { "S1F13","Establish Communications Request (CR)" },
            { "S1F14","Establish Communications Request Acknowledge (CRA)" },
            { "S1F15","Request OFF-LINE (ROFL)" },
            { "S1F16","OFF-LINE Acknowledge (OFLA)" },
            { "S1F17","Request ON-LINE (RONL)" },
            { "S1F18","ON-LINE Acknowledge (ONLA)" },
            { "S1F19","Get Attribute (GA)" },
            { "S1F20","Attribute Data (AD)" },
            { "S2F0","Abort Transaction (S2F0)" },
            { "S2F1","Service Program Load Inquire (SPI)" },
            { "S2F2","Service Program Load Grant (SPG)" },
            { "S2F3","Service Program Send (SPS)" },
            { "S2F4","Service Program Send Acknowledge(SPA)" },
            { "S2F5","Service Program Load Request (SPR)" },
            { "S2F6","Service Program Load Data (SPD)" },
            { "S2F7","Service Program Run Send (CSS)" },
            { "S2F8","Service Program Run Acknowledge (CSA)" },
            { "S2F9","Service Program Results Request (SRR)" },
            { "S2F10","Service Program Results Data (SRD)" },
            { "S2F11","Service Program Directory Request (SDR)" },
            { "S2F12","Service Program Directory Data (SDD)" },
            { "S2F13","Equipment Constant Request (ECR)" },
            { "S2F14","Equipment Constant Data (ECD)" },
            { "S2F15","New Equipment Constant Send (ECS)" },
            { "S2F16","New Equipment Constant Acknowledge (ECA)" },
            { "S2F17","Date and Time Request (DTR)" },
            { "S2F18","Date and Time Data (DTD)" },
            { "S2F19","Reset/Initialize Send (RIS)" },
            { "S2F20","Reset Acknowledge (RIA)" },
            { "S2F21","Remote Command Send (RCS)" },
            { "S2F22","Remote Command Acknowledge (RCA)" },
            { "S2F23","Trace Initialize Send (TIS)" },
            { "S2F24","Trace Initialize Acknowledge (TIA)" },
            { "S2F25","Loopback Diagnostic Request (LDR)" },
            { "S2F26","Loopback Diagnostic Data (LDD)" },
            { "S2F27","Initiate Processing Request (IPR)" },
            { "S2F28","Initiate Processing Acknowledge (IPA)" },
            { "S2F29","Equipment Constant Namelist Request(ECNR)" },
            { "S2F30","Equipment Constant Namelist (ECN)" },
            { "S2F31","Date and Time Set Request (DTS)" },
            { "S2F32","Date and Time Set Acknowledge (DTA)" },
            { "S2F33","Define Report (DR)" },
            { "S2F34","Define Report Acknowledge (DRA)" },
            { "S2F35","Link Event Report (LER)" },
            { "S2F36","Link Event Report Acknowledge(LERA)" },
            { "S2F37","Enable/Disable Event Report (EDER)" },
            { "S2F38","Enable/Disable Event Report Acknowledge (EERA)" },
            { "S2F39","Multi-block Inquire (DMBI)" },
            { "S2F40","Multi-block Grant (DMBG)" },
            { "S2F41","Host Command Send (HCS)" },
            { "S2F42","Host Command Acknowledge (HCA)" },
            { "S2F43","Reset Spooling Streams and Functions(RSSF)" },
            { "S2F44","Reset Spooling Acknowledge (RSA)" },
            { "S2F45","Define Variable Limit Attributes (DVLA)" },
            { "S2F46","Variable Limit Attribute Acknowledge (VLAA)" },
            { "S2F47","Variable Limit Attribute Request(VLAR)" },
            { "S2F48","Variable Limit Attribute Send (VLAS)" },
            { "S2F49","Enhanced Remote Command" },
            { "S2F50","Enhanced Remote Command Acknowledge" },
            { "S3F0","Abort Transaction (S3F0)" },
            { "S3F1","Material Status Request (MSR)" },
            { "S3F2","Material Status Data (MSD)" },
            { "S3F3","Time to Completion Request (TCR)" },
            { "S3F4","Time to Completion Data (TCD)" },
            { "S3F5","Material Found Send (MFS)" },
            { "S3F6","Material Found Acknowledge (MFA)" },
            { "S3F7","Material Lost Send (MLS)" },
            { "S3F8","Material Lost Acknowledge (MLA)" },
            { "S3F9","Material ID Equate Send (IES)" },
            { "S3F10","Material ID Equate Acknowledge (IEA)" },
            { "S3F11","Material ID Request (MIDR)" },
            { "S3F12","Material ID Request Acknowledge(MIRA)" },
            { "S3F13","Material ID Send (MIS)" },
            { "S3F14","Material ID Acknowledge (MIA)" },
            { "S3F15","Materials Multi-Block Inquire (MMBI)" },
            { "S3F16","Materials Multi-Block Grant (MMBG)" },
            { "S3F17","Carrier Action Request" },
            { "S3F18","Carrier Action Acknowledge" },
            { "S3F19","Cancel All Carrier Out Request" },
            { "S3F20","Cancel All Carrier Out Acknowledge" },
            { "S3F21","Port Group Definition" },
            { "S3F22","Port Group Definition Acknowledge" },
            { "S3F23","Port Group Action Request" },
            { "S3F24","Port Group Action Acknowledge" },
            { "S3F25","Port Action Request" },
            { "S3F26","Port Action Acknowledge" },
            { "S4F0","Abort Transaction (S4F0)" },
            { "S4F1","Ready to Send Material (RSN)" },
            { "S4F2","Ready to Send Acknowledge (RSA)" },
            { "S4F3","Send Material (SMN)" },
            { "S4F4","Not Used" },
            { "S4F5","Handshake Complete (HCN)" },
            { "S4F6","Not Used" },
            { "S4F7","Not Ready to Send (ABN)" },
            { "S4F8","Not Used" },
            { "S4F9","Stuck in Sender (SSN)" },
            { "S4F10","Not Used" },
            { "S4F11","Stuck in Receiver (SRN)" },
            { "S4F12","Not Used" },
            { "S4F13","Send Incomplete Timeout (SIN)" },
            { "S4F14","Not Used" },
            { "S4F15","Material Received (MRN)" },
            { "S4F16","Not Used" },
            { "S4F17","Request to Receive (RTR)" },
            { "S4F18","Request to Receive Acknowledge (RRA)" },
            { "S4F19","Transfer Job Create (TJ)" },
            { "S4F20","Transfer Job Acknowledge (TJA)" },
            { "S4F21","Transfer Job Command (TJC)" },
            { "S4F22","Transfer Command Acknowledge (TCA)" },
            { "S4F23","Transfer Job Alert (TJA)" },
            { "S4F24","Transfer Alert Acknowledge (TLA)" },
            { "S4F25","Multi-Block Inquire (MBI4)" },
            { "S4F26","Multi-Block Grant (MBG4)" },
            { "S4F27","Handoff Ready (HR)" },
            { "S4F28","Not Used" },
            { "S4F29","Handoff Command (HC)" },
            { "S4F30","Not Used" },
            { "S4F31","Handoff Command Complete (HCC)" },
            { "S4F32","Not Used" },
            { "S4F33","Handoff Verify (HV)" },
            { "S4F34","Not Used" },
            { "S4F35","Handoff Cancel Ready (HCR)" },
            { "S4F36","Not Used" },
            { "S4F37","Handoff Cancel Ready Acknowledge(HCA)" },
            { "S4F38","Not Used" },
            { "S4F39","Handoff Halt (HH)" },
            { "S4F40","Not Used" },
            { "S4F41","Handoff Halt Acknowledge (HHA)" },
            { "S4F42","Not Used" },
            { "S5F0","Abort Transaction (S5F0)" },
            { "S5F1","Alarm Report Send (ARS)" },
            { "S5F2","Alarm Report Acknowledge (ARA)" },
            { "S5F3","Enable/Disable Alarm Send (EAS)" },
            { "S5F4","Enable/Disable Alarm Acknowledge(EAA)" },
            { "S5F5","List Alarms Request (LAR)" },
            { "S5F6","List Alarm Data (LAD)" },
            { "S5F7","List Enabled Alarm Request (LEAR)" },
            { "S5F8","List Enabled Alarm Data (LEAD)" },
            { "S5F9","Exception Post Notify (EXPN)" },
            { "S5F10","Exception Post Confirm (EXPC)" },
            { "S5F11","Exception Clear Notify (EXCN)" },
            { "S5F12","Exception Clear Confirm (EXCC)" },
            { "S5F13","Exception Recover Request (EXRR)" },
            { "S5F14","Exception Recover Acknowledge(EXRA)" },
            { "S5F15","Exception Recovery Complete Notify(EXRCN)" },
            { "S5F16","Exception Recovery Complete Confirm(EXRCC)" },
            { "S5F17","Exception Recovery Abort Request(EXRAR)" },
            { "S5F18","Exception Recovery Abort Acknowledge(EXRAA)" },
            { "S6F0","Abort Transaction (S6F0)" },
            { "S6F1","Trace Data Send (TDS)" },
            { "S6F2","Trace Data Acknowledge (TDA)" },
            { "S6F3","Discrete Variable Data Send (DVS)" },
            { "S6F4","Discrete Variable Data Acknowledge(DVA)" },
            { "S6F5","Multi-block Data Send Inquire (MBI)" },
            { "S6F6","Multi-block Grant (MBG)" },
            { "S6F7","Data Transfer Request (DDR)" },
            { "S6F8","Data Transfer Data (DDD)" },
            { "S6F9","Formatted Variable Send (FVS)" },
            { "S6F10","Formatted Variable Acknowledge (FVA)" },
            { "S6F11","Event Report Send (ERS)" },
            { "S6F12","Event Report Acknowledge (ERA)" },
            { "S6F13","Annotated Event Report Send (AERS)" },
            { "S6F14","Annotated Event Report Acknowledge(AERA)" },
            { "S6F15","Event Report Request (ERR)" },
            { "S6F16","Event Report Data (ERD)" },
            { "S6F17","Annotated Event Report Request(AERR)" },
            { "S6F18","Annotated Event Report Data (AERD)" },
            { "S6F19","Individual Report Request (IRR)" },
            { "S6F20","Individual Report Data (IRD)" },
            { "S6F21","Annotated Individual Report (AIR)" },
            { "S6F22","Annotated Individual Report Data(AIRD)" },
            { "S6F23","Request Spooled Data (RSD)" },
            { "S6F24","Request Spooled Data Acknowledgement Send (RSDAS)" },
            { "S6F25","Notification Report Send" },
            { "S6F26","Notification Report Send Acknowledge" },
            { "S6F27","Trace Report Send (TRS)" },
            { "S6F28","Trace Report Send Acknowledge(TRSA)" },
            { "S6F29","Trace Report Request (TRR)" },
            { "S6F30","Trace Report Data (TRD)" },
            { "S7F0","Abort Transaction (S7F0)" },
            { "S7F1","Process Program Load Inquire (PPI)" },
            { "S7F2","Process Program Load Grant (PPG)" },
            { "S7F3","Process Program Send (PPS)" },
            { "S7F4","Process Program Acknowledge (PPA)" },
            { "S7F5","Process Program Request (PPR)" },
            { "S7F6","Process Program Data (PPD)" },
            { "S7F7","Process Program ID Request (PIR)" },
            { "S7F8","Process Program ID Data (PID)" },
            { "S7F9","M/P M Request (MMR)" },
            { "S7F10","M/P M Data (MMD)" },
            { "S7F11","M/P M Update Send (UMS)" },
            { "S7F12","M/P M Update Acknowledge (UMA)" },
            { "S7F13","Delete M/P M Entry Send (DES)" },
            { "S7F14","Delete M/P M Entry Acknowledge(DEA)" },
            { "S7F15","Matrix Mode Select Send (MMS)" },
            { "S7F16","Matrix Mode Select Acknowledge(MMA)" },
            { "S7F17","Delete Process Program Send (DPS)" },
            { "S7F18","Delete Process Program Acknowledge(DPA)" },
            { "S7F19","Current EPPD Request (RER)" },
            { "S7F20","Current EPPD Data (RED)" },
            { "S7F21","Equipment Process Capabilities Request(PCR)" },
            { "S7F22","Equipment Process Capabilities Data(PCD)" },
            { "S7F23","Formatted Process Program Send (FPS)" },
            { "S7F24","Formatted Process Program Acknowledge (FPA)" },
            { "S7F25","Formatted Process Program Request(FPR)" },
            { "S7F26","Formatted Process Program Data (FPD)" },
            { "S7F27","Process Program Verification Send(PVS)" },
            { "S7F28","Process Program Verification Acknowledge (PVA)" },
            { "S7F29","Process program Verification Inquire (PVI)" },
            { "S7F30","Process Program Verification Grant (PVG)" },
            { "S7F31","Verification Request Send (VRS)" },
            { "S7F32","Verification Request Acknowledge (VRA)" },
            { "S7F33","Process Program Available Request (PAR)" },
            { "S7F34","Process Program Availability Data (PAD)" },
            { "S7F35","Process Program for MID Request (PPMR)" },
            { "S7F36","Process Program for MID Data (PPMD)" },
            { "S8F0","Abort Transaction (S8F0)" },
            { "S8F1","Boot Program Request (BPR)" },
            { "S8F2","Boot Program Data (BPD)" },
            { "S8F3","Executive Program Request (EPR)" },
            { "S8F4","Executive Program Data (EPD)" },
            { "S9F0","Abort Transaction (S9F0)" },
            { "S9F1","Unrecognized Device ID (UDN)" },
            { "S9F2","Not Used" },
            { "S9F3","Unrecognized Stream Type (USN)" },
            { "S9F4","Not Used" },
            { "S9F5","Unrecognized Function Type (UFN)" },
            { "S9F6","Not Used" },
            { "S9F7","Illegal Data (IDN)" },
            { "S9F8","Not Used" },
            { "S9F9","Transaction Timer Timeout (TTN)" },
            { "S9F10","Not Used" },
            { "S9F11","Data Too Long (DLN)" },
            { "S9F12","Not Used" },
            { "S9F13","Conversation Timeout (CTN)" },
            { "S9F14","Not Used" },
            { "S10F0","Abort Transaction (S10F0)" },
            { "S10F1","Terminal Request (TRN)" },
            { "S10F2","Terminal Request Acknowledge (TRA)" },
            { "S10F3","Terminal Display Single (VTN)" },
            { "S10F4","Terminal Display Single Acknowledge(VTA)" },
            { "S10F5","Terminal Display Multi-block (VTN)" },
            { "S10F6","Terminal Display Multi-block Acknowledge (VMA)" },
            { "S10F7","Multi-block Not Allowed (MNN)" },
            { "S10F8","Not Used" },
            { "S10F9","Broadcast (BCN)" },
            { "S10F10","Broadcast Acknowledge (BCA)" },
            { "S12F0","Abort Transaction (S12F0)" },
            { "S12F1","Map Set-Up Data Send (MSDS)" },
            { "S12F2","Map Set-up Data Acknowledge(MSDA)" },
            { "S12F3","Map Set-up Data Request (MSDR)" },
            { "S12F4","Map Set-up Data (MSD)" },
            { "S12F5","Map Transmit Inquire (MAPTI)" },
            { "S12F6","Map Transmit Grant (MAPTG)" },
            { "S12F7","Map Data Send Type 1 (MDS1)" },
            { "S12F8","Map Data Acknowledge Type 1(MDA1)" },
            { "S12F9","Map Data Send Type 2 (MDS2)" },
            { "S12F10","Map Data Acknowledge Type 2(MDA2)" },
            { "S12F11","Map Data Send Type 3 (MDS3)" },
            { "S12F12","Map Data Acknowledge 3 (MDA3)" },
            { "S12F13","Map Data Request Type 1 (MDR1)" },
            { "S12F14","Map Data Type 1 (MD1)" },
            { "S12F15","Map Data Request Type 2 (MDR2)" },
            { "S12F16","Map Data Type 2 (MD2)" },
            { "S12F17","Map Data Request Type 3 (MDR3)" },
            { "S12F18","Map Data Type 3 (MD3)" },
            { "S12F19","Map Error Report Send (MERS)" },
            { "S12F20","Not Used" },
            { "S13F0","Abort Transaction (S13F0)" },
            { "S13F1","Send Data Set Send (DSSS)" },
            { "S13F2","Send Data Set Acknowledge (DSSA)" },
            { "S13F3","Open Data Set Request (DSOR)" },
            { "S13F4","Open Data Set Data (DSOD)" },
            { "S13F5","Read Data Set Request (DSRR)" },
            { "S13F6","Read Data Set Data (DSRD)" },
            { "S13F7","Close Data Set Send (DSCS)" },
            { "S13F8","Close Data Set Acknowledge (DSCA)" },
            { "S13F9","Reset Data Set Send (DSRS)" },
            { "S13F10","Reset Data Set Acknowledge (DSRA)" },
            { "S13F11","Data Set Object Multi-Block Inquire(DSOMGI)" },
            { "S13F12","Data Set Object Multi-Block Grant(DSOMBG)" },
            { "S13F13","Table Data Send (TDS)" },
            { "S13F14","Table Data Acknowledge (TDA)" },
            { "S13F15","Table Data Request (TDR)" },
            { "S13F16","Table Data (TD)" },
            { "S14F0","Abort Transaction (S14F0)" },
            { "S14F1","GetAttr Request (GAR)" },
            { "S14F2","GetAttr Data (GAD)" },
            { "S14F3","SetAttr Request (SAR)" },
            { "S14F4","SetAttr Data (SAD)" },
            { "S14F5","GetType Request (GTR)" },
            { "S14F6","GetType Data (GTD)" },
            { "S14F7","GetAttrName Request (GANR)" },
            { "S14F8","GetAttrName Data (GAND)" },
            { "S14F9","Create Object Request (COR)" },
            { "S14F10","Create Object Acknowledge (CAO)" },
            { "S14F11","Delete Object Request" },
            { "S14F12","Delete Object Acknowledge (DOA)" },
            { "S14F13","Object Attach Request (OAR)" },
            { "S14F14","Object Attach Acknowledge (OAA)" },
            { "S14F15","Attached Object Action Request(AOAR)" },
            { "S14F16","Attached Object Action Acknowledge(AOAA)" },
            { "S14F17","Supervised Object Action Request(SOAR)" },
            { "S14F18","Supervised Object Action Acknowledge   (SOAA)" },
            { "S15F0","Abort Transaction (S15F0)" },
            { "S15F1","Recipe Management Multi-block Inquire" },
            { "S15F2","Recipe Management Multi-block Grant" },
            { "S15F3","Recipe Namespace Action Request" },
            { "S15F4","Recipe Namespace Action Acknowledge" },
            { "S15F5","Recipe Namespace Rename Request" },
            { "S15F6","Recipe Namespace Rename Acknowledge" },
            { "S15F7","Recipe Space Request" },
            { "S15F8","Recipe Space Data" },
            { "S15F9","Recipe Status Request" },
            { "S15F10","Recipe Status Data" },
            { "S15F11","Recipe Version Request" },
            { "S15F12","Recipe Version Data" },
            { "S15F13","Recipe Create Request" },
            { "S15F14","Recipe Create Acknowledge" },
            { "S15F15","Recipe Store Request" },
            { "S15F16","Recipe Store Acknowledge" },
            { "S15F17","Recipe Retrieve Request" },
            { "S15F18","Recipe Retrieve Data" },
            { "S15F19","Recipe Rename Request" },
            { "S15F20","Recipe Rename Acknowledge" },
            { "S15F21","Recipe Action Request" },
            { "S15F22","Recipe Action Acknowledge" },
            { "S15F23","Recipe Descriptor Request" },
            { "S15F24","Recipe Descriptor Data" },
            { "S15F25","Recipe Parameter Update Request" },
            { "S15F26","Recipe Parameter Update Acknowledge" },
            { "S15F27","Recipe Download Request" },
            { "S15F28","Recipe Download Acknowledge" },
            { "S15F29","Recipe Verify Request" },
            { "S15F30","Recipe Verify Acknowledge" },
            { "S15F31","Recipe Unload Request" },
            { "S15F32","Recipe Unload Data" },
            { "S15F33","Recipe Select Request" },
            { "S15F34","Recipe Select Acknowledge" },
            { "S15F35","Recipe Delete Request" },
            { "S15F36","Recipe Delete Acknowledge" },
            { "S15F37","DRNS Segment Approve Action Request" },
            { "S15F38","DRNS Segment Approve Action Acknowledge" },
            { "S15F39","DRNS Recorder Segment Request" },
            { "S15F40","DRNS Recorder Segment Acknowledge" },
            { "S15F41","DRNS Recorder Modify Request" },
            { "S15F42","DRNS Recorder Modify Acknowledge" },
            { "S15F43","DRNS Get Change Request" },
            { "S15F44","DRNS Get Change Request Data" },
            { "S15F45","DRNS Manager Segment Change Approval Request" },
            { "S15F46","DRNS Manager Segment Approval Acknowledge" },
            { "S15F47","DRNS Manager Rebuild Request" },
            { "S15F48","DRNS Manager Rebuild Acknowledge" },
            { "S16F0","Abort Transaction (S16F0)" },
            { "S16F1","Multi-block Process Job Data Inquire(PRJI)" },
            { "S16F2","Multi-block Process Job Data Grant(PRJG)" },
            { "S16F3","Process Job Create Request (PRJCR)" },
            { "S16F4","Process Job Create Acknowledge(PRJCA)" },
            { "S16F5","Process Job Command Request(PRJCMDR)" },
            { "S16F6","Process Job Command Acknowledge(PRJCMDA)" },
            { "S16F7","Process Job Alert Notify (PRJA)" },
            { "S16F8","Process Job Alert Confirm (PRJAC)" },
            { "S16F9","Process Job Event Notify (PRJE)" },
            { "S16F10","Process Job Event Confirm (PRJEC)" },
            { "S16F11","PRJobCreateEnh" },
            { "S16F12","PRJobCreateEnh Acknowledge" },
            { "S16F13","PRJobDuplicateCreate" },
            { "S16F14","PRJobDuplicateCreate Acknowledge" },
            { "S16F15","PRJobMultiCreate" },
            { "S16F16","PRJobMultiCreate Acknowledge" },
            { "S16F17","PRJobDequeue" },
            { "S16F18","PRJobDequeue Acknowledge" },
            { "S16F19","PRGetAllJobs" },
            { "S16F20","PRGetAllJobs Send" },
            { "S16F21","PRGetSpace" },
            { "S16F22","PRGetSpace Send" },
            { "S16F23","PRJobSetRecipeVariable" },
            { "S16F24","PRJobSetRecipeVariable Acknowledge" },
            { "S16F25","PRJobSetStartMethod" },
            { "S16F26","PRJobSetStartMethod Acknowledge" },
            { "S16F27","Control Job Command Request" },
            { "S16F28","Control Job Command Acknowledge" },
            { "S16F29","PRSetMtrlOrder (PRJSMO)" },
            { "S16F30","PRSetMtrlOrder Acknowledge (PRJSMOA)" },
            { "S17F0","Abort Transaction (S17F0)" },
            { "S17F1","Data Report Create Request (DRC)" },
            { "S17F2","Data Report Create Acknowledge(DRCA)" },
            { "S17F3","Data Report Delete Request (DRD)" },
            { "S17F4","Data Report Delete Acknowledge(DRDA)" },
            { "S17F5","Trace Create Request (TRC)" },
            { "S17F6","Trace Create Acknowledge (TRCA)" },
            { "S17F7","Trace Delete Request (TRD)" },
            { "S17F8","Trace Delete Acknowledge (TRDA)" },
            { "S17F9","Collection Event Link Request (CELR)" },
            { "S17F10","Collection Event Link Acknowledge (CELA)" },
            { "S17F11","Collection Event Unlink Request (CEUR)" },
            { "S17F12","Collection Event Unlink Acknowledge (CEUA)" },
            { "S17F13","Trace Reset Request (TRR)" },
            { "S17F14","Trace Report Reset Acknowledge (TRRA)" },
            { "S18F1","Read Attribute Request (RAR)" },
            { "S18F2","Read Attribute Data (RAD)" },
            { "S18F3","Write Attribute Request (WAR)" },
            { "S18F4","Write Attribute Acknowledge (WAA)" },
            { "S18F5","Read Request (RR)" },
            { "S18F6","Read Data (RD)" },
            { "S18F7","Write Data Request (WDR)" },
            { "S18F8","Write Data Acknowledge (WDA)" },
            { "S18F9","Read ID Request (RIR)" },
            { "S18F10","Read ID Data (RID)" },
            { "S18F11","Write ID Request (WIR)" },
            { "S18F12","Write ID Acknowledge (WIA)" },
            { "S18F13","Subsystem Command Request (SCR)" },
            { "S18F14","Subsystem Command Acknowledge (SCA)" }
        };
    }
}
