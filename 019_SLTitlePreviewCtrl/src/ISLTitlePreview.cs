/*
 * COM-visible contract through which a host drives a title preview: it sets up and tears down a
 * render target of a given size, frame rate and field order, hands out the title engine, and sets
 * the background colours, render rate, render mode and Running state.
 */
using System;
using System.Runtime.InteropServices;

namespace SLTitlePreviewCtrl
{
    [Guid("7612CAFD-BC55-4125-8561-165D7118B267")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface ISLTitlePreview
    {
        [DispId(1)]
        void InitTarget([In] int lWidth, [In] int lHeight, [In] double dFps, [In] FieldOrder lFieldOrder);

        [DispId(2)]
        void UninitTarget();

        [DispId(3)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        Object GetTitleEngine();

        [DispId(4)]
        void SetBkColor([In] byte R1, [In] byte G1, [In] byte B1, [In] byte R2, [In] byte G2, [In] byte B2);

        [DispId(5)]
        bool Running { get; set; }

        [DispId(6)]
        void SetRenderRate([In] UInt16 usRenderRate);

        [DispId(7)]
        RenderType RenderType { get; set; }
    }

    public enum RenderType
    {
        Progressive,
        InterlaceBoth,
        InterlaceByFields
    };

    public enum FieldOrder
    {
        UpperFiledFirst,        // 상위필드 우선
        LowerFieldFirst,        // 하위필드 우선
        Progressive,            // 프로그레시브
    };

}
