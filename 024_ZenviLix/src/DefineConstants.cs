using System;

namespace ZenviLix
{
	/// <summary>
	/// Holds only compile-time constants. C# inlines each const into every assembly that reads it,
	/// so changing a value here needs those assemblies rebuilt too.
	/// </summary>
	internal class DefineConstants
	{

		/* SCM */
		public const int MIRROR_DISPLAY=1;


		/* Type of color*/
		/* SCM */
		public const int SUCCESS=0x0;
		/// <summary>
		/// 0xF selects all 16 colours.
		/// </summary>
		public const int COLORS_DEF=0xf;   /* full 16 color by default */
		public const int BLUESHIFT=0x0;
		/// <summary>
		/// A 16-bit colour value.
		/// </summary>
		public const int GRAY=0x14A5;


		/* TRUE/FALSE */
		public const int FALSE=0;
		public const int TRUE=1;

		/* ON/OFF */
		public const int OFF=0;
		public const int ON=1;

		/* DorbeDex version */
		public const string VERSION_STR="VERSION 2.01";
		public const int CALLSTACKSIZE=0;
		public const int FOREVER=1;
		public const int INCREASE=1;
		public const int DECREASE=-1;

		/* DorbeDex game */
		public const int MAX_PLAYER_FOULS=5;
		public const int MAX_TEAM_FOULS=5;
		public const int MAX_PLAYER_SCORE=199;
		public const int MAX_TEAM_SCORE=199;
		public const int MAX_TIMEOUTS=3;
		public const int MAX_PERIODS=99;
		public const int MAX_SUBSTITUTIONS=9;
		public const int MAX_SHOT_STATISTIC=99;
		public const int MAX_SETS=5;

		/// <summary>
		/// Upper limit for a horn signal.
		/// </summary>
		public const int MAX_HORN_SIGNAL_TIME=5000;


		/* touch screen */
		public const int RELEASED=0;
		public const int PRESSED=1;
		public const int CONFIRMED=1;


		/* timer clock count */
		/* To get better accuracy we take another systick below 10 mms but have them
         as multiple of 10 mms */
		public const int SECONDS=10;
		public const int SECONDS_1=SECONDS;
		public const int MONTH_1=1;


		/* Undecided penalty CASE for more players in one team get penalty */
		public const int TOGGLE_POSITION=2;
		public const int TOGGLE_TIEBREAK=2;

		/* output port configuration (SCM2)*/
		public const int TABLE_ARROW_PORT_HOME=5;
		public const int TABLE_ARROW_PORT_GUEST=6;

		/*------------- Analog-to-Digital Converter 0 (ADC0) -------------------- */

		public const int adc0INTRno=18;


		/* NauBus commands */
		public const int MAX_NOF_SPORTS=32;


		/* Constants */
		public const int MAX_NOF_PLAYERS=100;
		public const int MAX_PLAYER_NAME_LENGTH=20;
		public const int MAX_TEAM_NAME_LENGTH=32;
		public const int MAX_NOF_PERIODS=9;
		public const int MAX_NOF_PENALTIES=5;

		/* Shift penalty indecies so that we do not need to change existing code */
		public const int FIRST_PENALTY_TYPE1=1;
		public const int FIRST_PENALTY_TYPE2=2;
		public const int FIRST_PENALTY_TYPE3=3;


		/* Constants */
		public const int MAX_NOF_LANGUAGES=10;
		public const int MAX_NOF_TEXTS=512;
		/// <summary>
		/// Game log capacity in entries.
		/// </summary>
		public const int MAX_NOF_GAME_LOGS=10000;
		public const int MAX_LOG_TEXT_LENGTH=64;
		public const int MAX_NOF_UNITS=128;
		public const int MAX_ADVERTISING_STRING_LEN=1024;

		/* ini file section variables */
		/* Sports */
		public const int SPORT_ICON_X_SIZE=32;
		public const int SPORT_ICON_Y_SIZE=32;

		/* Game */
		public const int GAME_BORDER_KEY_X_SIZE=60;
		public const int GAME_BORDER_KEY_Y_SIZE=29;
		public const int BUTTON_Y_SPACING=47;



		/// <summary>
		/// -1 means no index was found, so a result must be checked before it is used as an array
		/// index.
		/// </summary>
		public const int NOT_FOUND=-1;
		public const int MAX_TEXT_LENGTH=1024;
		public const int NO_ZERO_FILL=0;
		public const int ZERO_FILL=1;



		/*------------- System Control (SYSCTL) --------------------------------------*/

		/*------------- Analog-to-Digital Converter (ADC) ----------------------------*/
		public const int ADC_AVERAGE_COUNT=8;
		public const int ADC_FILTER_LENGTH=8;

		/* EMC base addresses */
		public const long VIC_BASE_ADDR=0xFFFFF000;
		public const long PINSEL_BASE_ADDR=0xE002C000;
		public const long GPIO_BASE_ADDR=0xE0028000;
		public const int PARTCFG_BASE_ADDR=0x3FFF8000;
		public const int FIO_BASE_ADDR=0x3FFFC000;
		public const long SCB_BASE_ADDR=0xE01FC000;

		public const long STATIC_MEM0_BASE=0x80000000;
		public const long STATIC_MEM1_BASE=0x81000000;
		public const long STATIC_MEM2_BASE=0x82000000;
		public const long STATIC_MEM3_BASE=0x83000000;
		public const long DYNAMIC_MEM0_BASE=0xA0000000;
		public const long DYNAMIC_MEM1_BASE=0xB0000000;
		public const long DYNAMIC_MEM2_BASE=0xC0000000;
		public const long DYNAMIC_MEM3_BASE=0xD0000000;
		public const long EMC_BASE_ADDR=0xFFE08000;


		/* Peripheral memory map */
		public const long TMR0_BASE_ADDR=0xE0004000;
		public const long TMR1_BASE_ADDR=0xE0008000;
		public const long TMR2_BASE_ADDR=0xE0070000;
		public const long TMR3_BASE_ADDR=0xE0074000;
		public const long PWM0_BASE_ADDR=0xE0014000;
		public const long PWM1_BASE_ADDR=0xE0018000;
		public const long UART0_BASE_ADDR=0xE000C000;
		public const long UART1_BASE_ADDR=0xE0010000;
		public const long UART2_BASE_ADDR=0xE0078000;
		public const long UART3_BASE_ADDR=0xE007C000;
		public const long I2C0_BASE_ADDR=0xE001C000;
		public const long I2C1_BASE_ADDR=0xE005C000;
		public const long I2C2_BASE_ADDR=0xE0080000;
		public const long SPI0_BASE_ADDR=0xE0020000;
		public const long SSP0_BASE_ADDR=0xE0068000;
		public const long SSP1_BASE_ADDR=0xE0030000;
		public const long RTC_BASE_ADDR=0xE0024000;
		public const long AD0_BASE_ADDR=0xE0034000;
		public const long DAC_BASE_ADDR=0xE006C000;
		public const long WDG_BASE_ADDR=0xE0000000;
		public const long CAN_ACCEPT_BASE_ADDR=0xE003C000;
		public const long CAN_CENTRAL_BASE_ADDR=0xE0040000;
		public const long CAN1_BASE_ADDR=0xE0044000;
		public const long CAN2_BASE_ADDR=0xE0048000;
		public const long MCI_BASE_ADDR=0xE008C000;
		public const long I2S_BASE_ADDR=0xE0088000;
		public const long DMA_BASE_ADDR=0xFFE04000;
		public const long USB_INT_BASE_ADDR=0xE01FC1C0;
		public const long USB_BASE_ADDR=0xFFE0C200;
		public const long USBHC_BASE_ADDR=0xFFE0C000;
		public const long USBOTG_BASE_ADDR=0xFFE0C100;
		public const long USBOTG_I2C_BASE_ADDR=0xFFE0C300;
		public const long USBOTG_CLK_BASE_ADDR=0xFFE0CFF0;
		public const long MAC_BASE_ADDR=0xFFE00000;

		/* BackLight */
		public const int BACKLIGHT_MAX_LEVEL=5;

		/*
//  Crystal Frequency (10, 12, 20MHz or any other values, accepted by LPC2000 family)
// In case of external clock source (clk supplied at XTAL1 pin), crystal
// frequency is just input clock frequency
//
// */
		public const int Crystal=57600000;
		/* Timer control register bit fields.  */
		public const int TCR_CNT_EN=0x00000001;
		public const int TCR_RESET=0x00000002;
		public const int TCR_PWM_EN=0x00000008;
		/* Battery level measurement. SCM3x only */
		public const int ShutDown=6800;  /* The 2.7V battery shutdown protection level */
		public const int LowLevel =7300; /* LOW BATT  */
		public const int MaxBattery=8000;  /* HIGH BATT */
		/*
** Defines
*/
		public const int buzzerMsgQueueLen=32;
		/// <summary>
		/// CRC-8 starts from 0xFF with polynomial 0x8D. Both sides must use the same initial value
		/// and polynomial, or every check fails.
		/// </summary>
		public const int CRC8_INIT_VALUE=0xFF;
		public const int CRC8_POLYNOM=0x8D;


		/*
*
* DataFlash device access macros
*
*/
		/* Memory Manager Page Size */
		public const int PAGE_SIZE=528;


		/* Only one CS used, B = 0. This means PCB boards must support two CS  */

		/*
* DataFlash operational codes
*
*/
		public const int DF_SPI_FREQUENCY=1000000;
		public const int STATUS_REGISTER_READ=0xD7;
		public const int CONTINUOUS_ARRAY_READ_LOW_SPEED=0x03;
		public const int MEMORY_PAGE_TO_BUFFER1_TRANSFER=0x53;
		public const int BUFFER1_WRITE=0x84;
		public const int MEMORY_PAGE_TO_BUFFER1_COMPARE=0x60;
		public const int BUFFER1_TO_MEMORY_PAGE_PROGRAM_WITH_BUILD_IN_ERASE=0x83;

		public const int I_Bit=0x80; /* when I bit is set, IRQ is disabled */
		public const int F_Bit=0x40; /* when F bit is set, FIQ is disabled */

		/********* Mode, correspords to bits 0-5 in CPSR *********/
		public const int SYS32Mode=0x1f; /* System 32-bit mode */
		public const int IRQ32Mode=0x12; /* interrupt 32-bit mode */
		public const int FIQ32Mode=0x11; /* fast int 32-bit mode */

		/// <summary>
		/// A lower number means higher priority, and valid values run from 1 to 15.
		/// </summary>
		public const int HIGHEST_PRIORITY=1;
		public const int LOWEST_PRIORITY=15;

		/* Peripheral Channel Numbers ( to be put in VICIntSelect & VICIntEnable [0:31] */
		public const int WDT_INT=0; /* watchdog timer  */
		public const int SWI_INT=1; /* software interrupts */
		public const int ARM_CORE0_INT=2; /* WEAKIRQ pin on the ARM7TMPI-S core  */
		public const int ARM_CORE1_INT=3; /* DBGCOMMTX pin on the ARM7TMPI-S core */
		public const int TIMER0_INT=4;
		public const int TIMER1_INT=5;
		public const int UART0_INT=6;
		public const int UART1_INT=7;
		public const int PWM0_1_INT=8;
		public const int I2C0_INT=9;
		public const int SPI0_INT=10;
		public const int SSP0_INT=10;
		public const int SSP1_INT=11;
		public const int PLL_INT=12;
		public const int RTC_INT=13;
		public const int EINT0_INT=14;
		public const int EINT1_INT=15;
		public const int EINT2_INT=16;
		public const int EINT3_INT=17;
		public const int ADC0_INT=18;
		public const int I2C1_INT=19;
		public const int BOD_INT=20; /* Brown out detect */
		public const int EMAC_INT=21;
		public const int USB_INT=22;
		public const int CAN_INT=23; /* CAN interrupt */
		public const int MCI_INT=24;
		public const int GPDMA_INT=25;
		public const int TIMER2_INT=26;
		public const int TIMER3_INT=27;
		public const int UART2_INT=28;
		public const int UART3_INT=29;
		public const int I2C2_INT=30;
		public const int I2S_INT=31;


		/* VIC size */
		public const int VIC_SIZE=32;      /* VIC size is 32 channels       */

		/// <summary>
		/// Vector address and priority register banks, offset from VIC_BASE_ADDR. Channel n is at
		/// base + offset + 4n.
		/// </summary>
		public const int VECT_ADDR_INDEX=0x100; /* offset to CHA vect addr regs. */
		public const int VECT_PRIO_INDEX=0x200;  /* offset to CHA vect priority regs. */
		/* Target board used */
		/* Must be 1 for only one board used, and 0 for others */
		public const int ENG_BOARD_LPC24XX = 0;
		public const int KEIL_BOARD_LPC23XX =0;
		public const int EA_BOARD_LPC24XX=1;
		public const int IAR_BOARD_LPC23XX = 0;
		public const int IRD20_BOARD_LPC24XX=0;



		/* PHY type used */
		public const int NATIONAL_PHY = 1;
		public const int MICREL_PHY = 2;



		public const int USE_USB=1;

		/* PLL_NValue = (int)(Cclk/Fosc)   */
		/* MValue and NValue are the value used in the LPC2000 PLL controller */
		public const int PLL_NValue=0;
		/// <summary>
		/// USB clock divider. The clock divided by (5 + 1) must give 48 MHz, so the CPU clock is
		/// 288 MHz.
		/// </summary>
		public const int USBCLKDivValue=5;   /* Cclk/48MHz - 1 */

		/* For LPC23xx only - change according to given crystal is using */
		public const int Fosc=12000000;

		/* Flash access */
		public const int FLASH_DEBUG=0;

		/* SDRAM */
		/* SDRAM base address */
		public const long SDRAM_BASE_ADDR=0xA0000000;

		/* SDRAM chip size */
		public const int SDRAM_SIZE=0x02000000;


		/// <summary>
		/// Each controlled item is checked 5 times.
		/// </summary>
		public const int CHECKS=5; /* number of checks for the three controlled items */
		public const int IO_CNT=7; /* number of controllable items */

		/* Relay backup i bytter ud i auxmem (ikke i RAM). Zoom backup bytter i RAM (ikke i auxmem) */
		/* Backup systemet skal bruge 256 bytes i AUXRAM (2k kan ikke overholdes) */

		/* Zoom og relay state ligger i hver sin linie, da rtcbackup kun virker på
** 64 byte linier. Zoom state ligger i linien RTCBACKUP_INDEX0_ADDR +
** RTCBACKUP_ZOOMSTATE_INDEX og Relay ligger i linien RTCBACKUP_INDEX0_ADDR +
** RTCBACKUP_RELAYSTATE_INDEX.
**
** I en linie ligger allerede game clock og periodenummer (som dog kun har brug
** for 4 bytes hver, men skriver 64).
*/
		/* LCD */
		public const long LCD_BASE = 0xFFE10000;

		public const int CLCDC_LCDTIMING0_PPL_WIDTH = 6;
		public const int CLCDC_LCDTIMING0_HSW_WIDTH = 8;
		public const int CLCDC_LCDTIMING0_HFP_WIDTH = 8;
		public const int CLCDC_LCDTIMING0_HBP_WIDTH = 8;
		public const int CLCDC_LCDTIMING1_LPP_WIDTH = 10;
		public const int CLCDC_LCDTIMING1_VSW_WIDTH = 6;
		public const int CLCDC_LCDTIMING1_VFP_WIDTH = 8;
		public const int CLCDC_LCDTIMING1_VBP_WIDTH = 8;
		public const int CLCDC_LCDTIMING2_PCD_LO_WIDTH = 5;
		public const int CLCDC_LCDTIMING2_ACB_WIDTH = 5;
		public const int CLCDC_LCDTIMING2_CPL_WIDTH = 10;
		public const int CLCDC_LCDTIMING2_PCD_HI_WIDTH = 5;
		public const int CLCDC_LCDTIMING3_LED_WIDTH = 7;

		public const int CLCDC_LCDTIMING2_CLKSEL = 32;

		public const int CLCDC_LCDTIMING2_IVS = 0x00000800;
		public const int CLCDC_LCDTIMING2_IHS = 0x00001000;
		public const int CLCDC_LCDTIMING2_IPC = 0x00002000;
		public const int CLCDC_LCDTIMING2_IOE = 0x00004000;
		public const int CLCDC_LCDTIMING2_BCD =  0x04000000;
		public const int CLCDC_LCDSTATUS_FUF = 0x00000002;
		public const int CLCDC_LCDSTATUS_LNBU = 0x00000004;
		public const int CLCDC_LCDSTATUS_VCOMP = 0x00000008;
		public const int CLCDC_LCDSTATUS_MBERROR = 0x00000010;
		public const int CLCDC_LCDCTRL_ENABLE = 0x00000001;
		public const int CLCDC_LCDCTRL_BPP1 = 0;
		public const int CLCDC_LCDCTRL_BPP2 = 0x00000002;
		public const int CLCDC_LCDCTRL_BPP4 = 0x00000004;
		public const int CLCDC_LCDCTRL_BPP8 = 0x00000006;
		public const int CLCDC_LCDCTRL_BPP16 = 0x00000008;
		public const int CLCDC_LCDCTRL_BPP24 = 0x0000000A;
		public const int CLCDC_LCDCTRL_BPP16_565 = 0x0000000C;
		public const int CLCDC_LCDCTRL_BPP12 = 0x0000000E;
		public const int CLCDC_LCDCTRL_BPP_MASK =0x0000000E;
		public const int CLCDC_LCDCTRL_BW_MONO = 0x00000010;
		public const int CLCDC_LCDCTRL_TFT = 0x00000020;
		public const int CLCDC_LCDCTRL_MONO8 = 0x00000040;
		public const int CLCDC_LCDCTRL_DUAL = 0x00000080;
		public const int CLCDC_LCDCTRL_RGB = 0x00000100;
		public const int CLCDC_LCDCTRL_BGR = 0x00000000;
		public const int CLCDC_LCDCTRL_PWR = 0x00000800;
		public const int CLCDC_LCDCTRL_VCOMP_VS = 0x00000000;
		public const int CLCDC_LCDCTRL_VCOMP_BP = 0x00001000;
		public const int CLCDC_LCDCTRL_VCOMP_AV = 0x00002000;
		public const int CLCDC_LCDCTRL_VCOMP_FP = 0x00003000;
		public const int CLCDC_LCDCTRL_VCOMP_IC = 0x00003000;
		public const int CLCDC_LCDCTRL_WATERMARK = 0x00010000;


		/* Stack size in bytes. */
		public const int STACKSIZE=512;


		/*
** Defines
*/
		public const int matrixKeysMsgQueueLen=2;    /* 2 messages */

		/// <summary>
		/// 5 rows times 6 columns gives 30 keys, so NOF_KEYS must equal NOF_KEY_ROWS *
		/// NOF_KEY_COLUMNS.
		/// </summary>
		public const int NOF_KEYS=30;
		/// <summary>
		/// Mask of the port bits read for the key matrix.
		/// </summary>
		public const int MATRIX_KEYS_MASK=0xFFF0000;
		public const int MATRIX_COLUMN_MASK=0x0E070000;
		public const int NOF_KEY_ROWS=5;
		public const int NOF_KEY_COLUMNS=6;

		public const int POWER_KEY_BOUNCE=10;


		/* Bit definitions for the Interrupt Enable Register */
		public const int IER_RBR=0x01;
		public const int IER_THRE=0x02;
		public const int IER_RLS=0x04;

		/* Bit definitions for the Interrupt Identification Register.. */
		public const int IIR_PEND=0x01;   /* IIR: 0 if Interrupt pending */
		public const int IIR_RLS=0x03;    /* RLS - Receiver Line Status */
		public const int IIR_RDA=0x02;    /* RDA - Receive Data Available */
		public const int IIR_CTI=0x06;    /* Character Time-out Indicator */
		public const int IIR_THRE=0x01;   /* THRE - Transmit Holding Register Empty */

		/// <summary>
		/// Line status register bits, one per flag. They can be tested together with OR.
		/// </summary>
		public const int LSR_RDR=0x01;    /* RDR - Receiver Data Ready */
		public const int LSR_OE=0x02;
		public const int LSR_PE=0x04;
		public const int LSR_FE=0x08;
		public const int LSR_BI=0x10;
		public const int LSR_THRE=0x20;
		public const int LSR_TEMT=0x40;
		public const int LSR_RXFE=0x80;




		/// <summary>
		/// Channel numbers are stored offset by 11 from the array index.
		/// </summary>
		public const int CHANNEL_INDEX_OFFSET=11;

		/* Command codes */


		public const int CMD_MCB=0; /*This was special per sport */
		public const int CMD_Digit=0x40;
		public const int CMD_Dot=0x80;
		public const int CMD_Text=0xC0;

		/*
** Defines
*/
		public const int NauBeeMsgQueueLen=32;

		public const int UART0rxBUFSIZE=0x200;
		public const int UART0txBUFSIZE=0x80;



		/// <summary>
		/// Frame bytes are printable ASCII: 'q' starts a frame, '{' is the escape, 'u' is an
		/// acknowledgement. Any payload byte equal to one of these must be escaped, or the receiver
		/// will see it as framing.
		/// </summary>
		public const int SOF = 0x71;  /* q Start of frame */
		public const int ESC = 0x7B;  /* { ASCII second SOF */
		public const int ACK = 0x75;  /* u ASCII ack */
		/*
** Defines
*/
		public const int NauNetMsgQueueLen=32;

		public const int UART2rxBUFSIZE=0x200;
		public const int UART2txBUFSIZE=0x80;


		/* Index into array */
		public const int TOUCH_X_POS_IDX=5;
		public const int TOUCH_Y_POS_IDX=4;
		public const int touchMsgQueueLen=20;
		/// <summary>
		/// 0 turns off key repeat so that held keys cannot flood the message queue.
		/// </summary>
		public const int KeyRepeatTmMAX=0;      /* never repeat or message queue overflow */
		/// <summary>
		/// Bit 15 is set on repeated touch messages, so coordinates must stay below 0x8000.
		/// </summary>
		public const  int touchRepeatedFLAG=0x8000;


		/* Key types */
		public const int dpKey=10;
		public const int homeKey=11;
		public const int upKey=12;
		public const int toggleKeypads = 12;
		public const int downKey=13;
		public const int delKey=13;
		public const int enterKey=14;
		public const int signKey=15;


		public const int X_ADC=0;
		public const int Y_ADC=1;

		/// <summary>
		/// Calibration range. Raw ADC readings are scaled to the screen, for example x = (raw - 48)
		/// * 320 / (967 - 48). Readings outside 48 to 967 fall outside 0 to 319 and must be
		/// clamped.
		/// </summary>
		public const int TOUCH_X_MIN=48;
		public const int TOUCH_X_MAX=967;
		public const int TOUCH_Y_MIN=54;
		public const int TOUCH_Y_MAX=983;
		/// <summary>
		/// A reading at or above 992 counts as not touched.
		/// </summary>
		public const int TOUCH_X_TRIGGER_LEVEL=992; /* Sets active level for AD0 */
		public const int TOUCH_Y_TRIGGER_LEVEL=992;

		public const int WIDTH=320;
		public const int HEIGHT=240;


		public const int MAX_NOF_TOUCH_KEYS=64;

		/* USART */
		/* These are a generic defines */
		/* Setup: 8 bits, 1 stop bit, no parity */
		/* HEX value */
		public const int DataFormat = 0x03;

		/* Setup the default configuration for the PORT registers. */
		/* Port 1.24 is an output PORT, high means on */
		/* Port 1.23 is an other output PORT, high means off */
		public const int ForceStick1 = 0x20;
		/* Port 1.20 is an output port, low means on */
		/* Port 1.19 is an output port, low means off */
		public const int ForceStick0 = 0x30;
		/* After maintenance ther is an OR with ForceStick1 port values */
		public const int setForceStick1 = 0xEF;

		/// <summary>
		/// The DLAB bit must be set to reach the baud-rate divisor registers and cleared again
		/// before the data registers can be used.
		/// </summary>
		public const int DLABbit = 0x80;

		public const int UART2_BAUDRATE=115200;

		public const int FN_CAPI_USED=0;

		public const string OEM_NAME="MSDOS5.0";

		public const int FN_MAXVOLUME=1;
		public const int FN_MAXTASK=1;
		public const int FN_CURRDRIVE=0;



		public const int F_MAXFILES=3;
		public const int F_MAXSEEKPOS=8;


		/// <summary>
		/// Largest sector supported, 2048 bytes. Sector buffers must be at least this size even
		/// though the default sector is 512.
		/// </summary>
		public const int F_MAX_SECTOR_SIZE=2*1024; /* Max 2048 bytes */

		public const int FATCACHE_BLOCKS=2;
		public const int FATCACHE_READAHEAD=4;
		public const int DIRCACHE_SIZE=8; //8*32=256
		public const int WR_DATACACHE_SIZE=1;



		public const int F_UPDATELASTACCESSDATE=0;
		public const int F_FINDOPENFILESIZE=1;
		public const int F_REMOVEENTERFS=0;

		public const int F_MAXNAME=8;
		public const int F_MAXEXT=3;
		public const int F_MAXLNAME=256;


		public const int F_ATTR_ARC=0x20;
		public const int F_ATTR_DIR=0x10;
		public const int F_ATTR_VOLUME=0x08;
		public const int F_ATTR_SYSTEM=0x04;
		public const int F_ATTR_HIDDEN=0x02;
		public const int F_ATTR_READONLY=0x01;


		/// <summary>
		/// The shift and mask for seconds are kept even though the shift is zero, so the same
		/// extraction formula works for every field.
		/// </summary>
		public const int F_CTIME_SEC_SHIFT=(0);
		public const int F_CTIME_SEC_MASK=(0x1f);
		public const int F_CTIME_MIN_SHIFT=(5);
		/// <summary>
		/// Masks are already shifted into place. Extract with (v &amp; MASK) &gt;&gt; SHIFT. For
		/// example, 0x7BC5 gives hour 15, minute 30, and 5 in the seconds field; that field counts
		/// two-second steps in FAT, so it means 10 seconds.
		/// </summary>
		public const int F_CTIME_MIN_MASK=(0x3f<<5);
		public const int F_CTIME_HOUR_SHIFT=(11);
		public const int F_CTIME_HOUR_MASK=(0x1f<<11);

		public const int F_CDATE_DAY_SHIFT=(0);
		public const int F_CDATE_DAY_MASK=(0x1f);
		public const int F_CDATE_MONTH_SHIFT=(5);
		public const int F_CDATE_MONTH_MASK=(0x0f<<5);
		public const int F_CDATE_YEAR_SHIFT=(9);
		/// <summary>
		/// The year field counts from 1980 in FAT, so 7 bits cover 1980 to 2107. Month uses 4 bits
		/// and day uses 5.
		/// </summary>
		public const int F_CDATE_YEAR_MASK=(0x7f<<9);



		public const int F_MEDIADESC_REMOVABLE=0xf0;
		public const int F_MEDIADESC_FIX=0xf8;



		public const int  F_ST_MISSING = 1;
		public const int  F_ST_CHANGED =2;
		public const int  F_ST_WRPROTECT =4;



		public const int  F_SYSIND_DOSFAT12=1;
		public const int  F_SYSIND_DOSFAT16UPTO32MB =4;
		public const int  F_SYSIND_DOSFAT16OVER32MB =6;
		public const int  F_SYSIND_DOSFAT32 =11;
		public const int  F_SYSIND_EXTWIN =15;
		public const int  F_SYSIND_EXTDOS = 5;

		public const int  FN_SEEK_SET=0;
		public const int  FN_SEEK_CUR=1;
		public const int  FN_SEEK_END=2;


		public const int  F_DEF_SECTOR_SIZE = 0x0200; /* Default */
		/// <summary>
		/// The first partition starts 63 sectors after the MBR.
		/// </summary>
		public const int  F_SPACE_AFTER_MBR = 63;  /* A track lost a head on SUN */

		public const int  NTRES_SL_NAME= 0x8;
		public const int  NTRES_SL_EXT= 0x10;


		public const int  F_FILE_ST_SYNC =1;
		public const int  F_FILE_ST_EOF= 2;


		/// <summary>
		/// Cluster-count limits. 4080 and 65520 are the largest counts that FAT12 and FAT16 allow.
		/// </summary>
		public const int  F_FAT12_MAX_CLUSTER=4080;
		public const int  F_FAT16_MAX_CLUSTER=65520;


		public const int  FN_FILE_ABORT_FLAG=64;

		/// <summary>
		/// Retries for a read or write.
		/// </summary>
		public const int  RDWR_RETRY=3;  /* in v3.2 it was 50*16 - very unclear why */

		/* SCSI Command: Test Unit ready */
		public const int  SCSI_MAX_DEVICE=1;


		/* APP_HOOK_ERR status from Application */
		public const int  LERR_NONE= 0;
		public const int  LERR_CRITICAL_ERROR =1;



		public const int  ERR_IO_NONE=0;
		public const int  ERR_IO_CHECK=1;
		public const int  ERR_IO_REMOVED=2;

		public const int  DIR_NONE=2;
		public const int  DIR_IN=1;
		public const int  DIR_OUT=0;


		/*
*
* Connection to the driver
*
*/
		public const int  MST_MAX_DEVICE=1;
		public const int  OS_INTERRUPT_ENABLE=0;
		public const int  OS_TASK_POLL_MODE=1;

		/* General speed - We should not depend on hex values - ARM compiler has hex bug */
		/* UHS_Speed variable */
		public const int  USBH_SPEED_ERROR=0;
		public const int  USBH_LOW_SPEED=1;
		public const int  USBH_FULL_SPEED=2;
		public const int  USBH_HIGH_SPEED=3;




		/* USBH ATTACH EVENTS */
		public const int  USBH_STATE_DISCONNECTED=0x1;
		public const int  USBH_STATE_CONNECTED=0x2;
		public const int  USBH_STATE_OVERCURRENT=0x4;
		public const int  USBH_STATE_CHANGED=0x8;
		public const int  USBH_STATE_INVALID=0x80;

		/* USBH TIMEOUT */
		public const int  USBH_TIMEOUT_NODATA = 50; /* Maximum NAK per XFER */
		public const int  USBH_TIMEOUT_IN =500;
		public const int  USBH_TIMEOUT_OUT=5000;
		public const int  USBH_TIMEOUT_BULK=5000;
		public const int  USBH_ISO_IMMEDIATE=1;


		/// <summary>
		/// -1 means no timeout, or the default size. Any code taking these values must check for -1
		/// before doing unsigned arithmetic.
		/// </summary>
		public const int  USBH_WAIT_FOREVER=(-1);
		public const int  USBH_SIZE_DEFAULT=(-1);


		public const int  USBH_MODE_BLOCK=0;
		public const int  USBH_MODE_NON_BLOCK=1;


		public const int USBH_INVALID=-1;
		/// <summary>
		/// 0xFF tells the transfer to keep the current data toggle. The values 0 and 1 force DATA0
		/// or DATA1.
		/// </summary>
		public const int USBH_TOGGLE_PRESERVE=0xff;
		public const int USBH_TOGGLE_0=0x0;
		public const int USBH_TOGGLE_1=0x1;


		public const int USBH_TYPE_CONTROL=0;
		public const int USBH_TYPE_ISO=1;
		public const int USBH_TYPE_BULK=2;
		public const int USBH_TYPE_INT=3;


		public const int USBH_DIR_ANY=0;
		public const int USBH_DIR_SETUP=1;
		public const int USBH_DIR_OUT=2;
		public const int USBH_DIR_IN=3;


		/* USBH SYSTEM */
		public const int MAX_PORTS=2;
		public const int MAX_HUBS=1;
		public const int MAX_CLASS_DRIVERS=1;
		public const int MAX_INTERFACE_PER_PORT=1;


		public const int PMGR_MUTEX_COUNT=0;
		public const int PMGR_EVENT_COUNT=1;

		/// <summary>
		/// 0x1FF is one less than 512. Used as a mask or as a top index, it covers a 512-byte
		/// buffer (0 to 0x1FF).
		/// </summary>
		public const uint DBUFFER_SIZE=0x1ff;


		public const uint STDDTYPE_DEVICE=1;
		public const uint STDDTYPE_CONFIGURATION=2;
		public const uint STDDTYPE_STRING=3;
		public const uint STDDTYPE_INTERFACE=4;
		public const uint STDDTYPE_ENDPOINT=5;


		/* Request Type */
		public const uint STDRQ_GET_STATUS=0x00;
		public const uint STDRQ_CLEAR_FEATURE=0x01;
		public const uint STDRQ_SET_FEATURE=0x03;
		public const uint STDRQ_SET_ADDRESS=0x05;
		public const uint STDRQ_GET_DESCRIPTOR=0x06;
		public const uint STDRQ_SET_DESCRIPTOR=0x07;
		public const uint STDRQ_GET_CONFIGURATION=0x08;
		public const uint STDRQ_SET_CONFIGURATION=0x09;
		public const uint STDRQ_GET_INTERFACE=0x0A;
		public const uint STDRQ_SET_INTERFACE=0x0B;
		public const uint STDRQ_SYNCH_FRAME=0x0C;




		public const int OHCI_BUFFER_ADDRESS=0x7FD00000;

		public const int OHCI_MAX_PORTS=2;
		public const int MAX_DEVICE=1;
		public const int MAX_EP=2;
		public const int MAX_TRANSFERS=2;
		public const int MAX_ISO_TRANSFERS=2;
		/// <summary>
		/// Must be a power of two so that the size works as a mask and matches USB full-speed bulk
		/// sizes. The largest full-speed bulk size is 64.
		/// </summary>
		public const int MAX_PACKET_SIZE=64; /* Power of two */

		public const int OHCI_MUTEX_COUNT=1;
		public const int OHCI_EVENT_COUNT=1;

		/* OHCI_Hcd */
		public const int OHCI_HOST_ISR = 0x6C106C1; /* Schedule overrun and root hub changed */

		/// <summary>
		/// These bits share the command byte. ACK_REQ (0x80) takes the same bit as CMD_Dot, and
		/// MULTICAST (0x40) the same as CMD_Digit, so a byte can only be decoded together with its
		/// frame context.
		/// </summary>
		public const int ACK_REQ = 0x80;
		public const int MULTICAST = 0x40;
		public const int UNICAST = 0x00;
		/// <summary>
		/// 0xFF marks the end of a sequence, so it cannot also be a data value inside a sequence.
		/// </summary>
		public const int EOF_SEQ = 0xFF;
		/// <summary>
		/// Relay numbers are indexes into the board's relays and must stay below BOARD_MAX_RELAYS.
		/// The gaps (2, 7, 9 and so on) are unused numbers and not free slots to reuse without
		/// checking the board.
		/// </summary>
		public const int GAME_HORN=0;
		public const int TIMEOUT_HORN=1;
		public const int EXTRA_GAME_HORN=3;
		public const int GOAL_LAMPS_RELAY_1=4;
		public const int GOAL_LAMPS_RELAY_2=5;
		public const int GOAL_LAMPS_RELAY_3=6;
		public const int SHOT_CLOCK_HORN=8;
		public const int SHOT_CLOCK_LIGHT_STRIP=10;
		public const int SHOT_CLOCK_DOT_LAMP=15;

		/* Changing room horns SCM */
		public const int DRESSING_ROOM_HORN=16;
		public const int DRESSING_ROOM_24V_HORN=18;

		/* State of relays */
		public const int RELAY_ALWAYS_ON=-1;


		public const int RUN=1;
		public const int SHOW=2;

		public const int PENALTY_MINOR_MAJOR_COMBINATION=1;
		public const int GAME_LOG_SECTION_NOT_FOUND=-1;
		public const int MAX_GAME_LOG_SECTIONS=10;
		public const int gameEngineMsgQueueLen=20;    /* 20 messages */

		public const int NO_PENALTY=0;
		public const int EMPTY_PENALTY=0;
		public const int SHOW_PENALTY_RAN_OUT_TIME=50;  /* showtime for GC4 */

		/* Shall be global in scoreboard context */
		public const int DEFAULT_LANGUAGE=0;
		public const int SHOT_CLOCK_DOT_LAMP_SIGNAL_TIME = 8;       /* Showtime for SCM2 */
		public const int SHOT_CLOCK_LIGHT_STRIP_SIGNAL_TIME =8;     /* Showtime for SCM3 */
		public const int TRANSPARENT=1;
		public const int MAX_UNITS_TO_SEND=70;

	  /* Optional NauBus conenction */
		public const int GUEST_RESULT_OFFSET=90;

		public const int TESTBOX_ERROR_FLAG=0x80;

		/* ini file section variables */
		/* Setup */
		public const int SETUP_BORDER_KEY_X_SIZE=100;
		public const int SETUP_BORDER_KEY_Y_SIZE=40;
		public const int SETUP_VALUE_BOX_X_SIZE=50;
		public const int SETUP_VALUE_BOX_Y_SIZE=20;
		public const int SETUP_VALUE_WIDEBOX_X_SIZE=110;

		/*
** Defines
*/
		public const int GUI_STACKSIZE=2048;  /* Measured 800 but has another Frame buf */
		public const int guiMsgQueueLen=20;   /* 20 messages */

		/* button windows */
		public const int MAX_NOF_BUTTONS=64;
		public const int MAX_STATE_SUB_LEVELS=5;

		/*------*/
		public const int _FATFS= 0x1F95;   /* Revision ID */
		public const int _FFCONF = 0x1F95;   /* Revision ID */


		/**
* Configuration Options of FatFs Module
*---------------------------------------------------------------------------*/
		public const int  _FS_TINY=0;
		public const int _FS_READONLY=0;
		public const int _FS_MINIMIZE=3;
		public const int _USE_STRFUNC=1;  /* not nec retest 28-10-09 */
		public const int _USE_MKFS=0;
		public const int _USE_FORWARD=0;
		public const int  _USE_FASTSEEK=0;
		/// <summary>
		/// Code page 1252, used when a long name is converted to a short name. The ranges _DF2S to
		/// _DS3E describe double-byte lead and trail bytes.
		/// </summary>
		public const int _CODE_PAGE=1252;
		public const int _USE_LFN=1;
		public const int _MAX_LFN=255;
		public const int _LFN_UNICODE=0;
		public const int _FS_RPATH=1;  /* That was 1 in v3.2 */
		public const int _DRIVES=1;
		/// <summary>
		/// Sector buffer size is 512, so it is smaller than F_MAX_SECTOR_SIZE. Sector sizes above
		/// 512 need this raised.
		/// </summary>
		public const int _MAX_SS=512;

		public const int _MULTI_PARTITION=0;
		public const int _WORD_ACCESS=0;
		/*------- Re-entrancy ------- */
		public const int _FS_REENTRANT=0;
		public const int _FS_TIMEOUT=   1000;
		public const int _FS_SHARE=0;

		/* Note _LFN option and _FS_RPATH and _FAT32_ are removed in v.02.04  */

		/* Note: Empty file doesn't take a cluster in FAT16 */



		public const int _DF2S=0xE0;
		public const int _DF2E=0xFC;
		public const int _DS3S=0x81;
		public const int _DS3E=0xFE;

		/// <summary>
		/// EOF is -2, which keeps it apart from EOS (-1) and from NOT_FOUND (-1) when return values
		/// are mixed.
		/// </summary>
		public const int  EOF=(-2);


		/// <summary>
		/// FA_OPEN_EXISTING is zero, so it is the default when no create flag is given. A test for
		/// it cannot be a bit test.
		/// </summary>
		public const int FA_READ=0x01;
		public const int FA_OPEN_EXISTING=0x00;
		/// <summary>
		/// FA__ERROR, FA__WRITTEN and FA__DIRTY are internal state bits held in the same byte as
		/// the open mode, so the mode flags must stay below 0x20.
		/// </summary>
		public const int FA__ERROR=0x80;

		public const int FA_WRITE=0x02;
		public const int FA_CREATE_NEW=0x04;
		public const int FA_CREATE_ALWAYS=0x08;
		public const int FA_OPEN_ALWAYS=0x10;

		public const int FA__WRITTEN=0x20;
		public const int FA__DIRTY=0x40;

		public const int FS_FAT12=1;
		public const int FS_FAT16=2;
		public const int FS_FAT32=3;


		/* File attribute bits for directory entry */
		public const int AM_RDO	=0x01;	/* Read only */
		public const int AM_HID	=0x02;	/* Hidden */
		public const int AM_SYS	=0x04;	/* System */
		public const int AM_VOL	=0x08;	/* Volume label */
		/// <summary>
		/// AM_LFN is RDO, HID, SYS and VOL combined (0x0F). A test for a long-name entry must
		/// compare for equality against this value, not use a bit test, or plain volume or system
		/// entries will match too.
		/// </summary>
		public const int AM_LFN	=0x0F;	/* LFN entry */
		public const int AM_DIR	=0x10;	/* Directory */
		public const int AM_ARC	=0x20;	/* Archive */
		/// <summary>
		/// 0x3F covers only the six defined bits. Mask with it before comparing, so the upper
		/// reserved bits cannot spoil an equality test.
		/// </summary>
		public const int AM_MASK=0x3F;	/* Mask of defined bits */

		/// <summary>
		/// The value 0xFFFFFFFF does not fit in int, so it is long. It must be cast back to 32 bits
		/// before being compared with a uint cluster value.
		/// </summary>
		public const long 	CREATE_LINKMAP=0xFFFFFFFF;

		/* File system data field offsets */


		/* Boot sector: */
		public const int BS_jmpBoot=0;      /* Jump instruction (3) */
		public const int BS_OEMName=3;      /* OEM name (8) */
		public const int BPB_BytsPerSec=11;   /* Sector size [byte] (2) */
		public const int BPB_SecPerClus=13;   /* Cluster size [sector] (1) */
		public const int BPB_RsvdSecCnt=14;   /* Size of reserved area [sector] (2) */
		public const int BPB_NumFATs=16;      /* Number of FATs (1) */
		public const int BPB_RootEntCnt=17;   /* Size of root directory [entry] (2) */
		public const int BPB_TotSec16=19;     /* Volume size in 16-bit [sector] (2) */
		public const int BPB_Media=21;      /* Media descriptor (1) */
		public const int BPB_FATSz16=22;      /* FAT size [sector] (2) */
		public const int BPB_SecPerTrk=24;    /* Track size [sector] (2) */
		public const int BPB_NumHeads=26;     /* Number of heads (2) */
		public const int BPB_HiddSec=28;      /* Number of special hidden sectors (4) */
		public const int BPB_TotSec32=32;     /* Volume size in 32-bit [sector] (4) */
		/// <summary>
		/// The signature sits in the last two bytes of a 512-byte sector, whatever the BPB sector
		/// size says.
		/// </summary>
		public const int BS_55AA=510;       /* Signature word (2) */
		/// <summary>
		/// From offset 36 onward the FAT12/16 fields share space with the FAT32 fields below.
		/// BS_DrvNum and BPB_FATSz32 are both 36, so which layout applies depends on the detected
		/// FAT type.
		/// </summary>
		public const int BS_DrvNum=36;      /* Physical drive number (2) */
		public const int BS_BootSig=38;     /* Extended boot signature (1) */
		public const int BS_VolID=39;       /* Volume serial number (4) */
		public const int BS_VolLab=43;      /* Volume label (8) */
		public const int BS_FilSysType=54;    /* File system type (1) */
		/* Extended boot sector (FAT32) */
		public const int BPB_FATSz32=36;      /* FAT32: FAT size [sector] (4) */
		public const int BPB_ExtFlags=40;     /* FAT32: Extended flags (2) */
		public const int BPB_FSVer=42;      /* FAT32: File system version (2) */
		public const int BPB_RootClus=44;     /* FAT32: Root directory cluster (4) */
		public const int BPB_FSInfo=48;     /* FAT32: Offset of FSINFO sector (2) */
		public const int BPB_BkBootSec=50;    /* FAT32: Offset of backup boot sector (2) */
		public const int BS_DrvNum32=64;    /* FAT32: Physical drive number (2) */
		public const int BS_BootSig32=66;   /* FAT32: Extended boot signature (1) */
		public const int BS_VolID32=67;     /* FAT32: Volume serial number (4) */
		public const int BS_VolLab32=71;    /* FAT32: Volume label (8) */
		public const int BS_FilSysType32=82;  /* FAT32: File system type (1) */
		/* FAT32 FSINFO sector: */
		public const int FSI_LeadSig=0;     /* FSI: Leading signature (4) */
		public const int FSI_StrucSig=484;    /* FSI: Structure signature (4) */
		public const int FSI_Free_Count=488;  /* FSI: Number of free clusters (4) */
		public const int FSI_Nxt_Free=492;    /* FSI: Last allocated cluster (4) */
		/* MBR: */
		public const int MBR_Table=446;     /* MBR: Partition table offset (2) */



		/* Directory entry */
		public const int DIR_Name=0;      /* Short file name (11) */
		public const int DIR_Attr=11;     /* Attribute (1) */
		public const int DIR_NTres=12;      /* Lower case flag (1) */
		public const int DIR_CrtTime=14;    /*  (2) */
		public const int DIR_CrtDate=16;    /*  (2) */
		public const int DIR_FstClusHI=20;    /* Higher 16-bit of cluster ID (2) */
		public const int DIR_WrtTime=22;    /* (2) */
		public const int DIR_WrtDate=24;    /* (2) */
		public const int DIR_FstClusLO=26;    /* Lower 16-bit of cluster ID (2) */
		/// <summary>
		/// The file size is 4 bytes, so a single file is capped at 4 GiB minus 1.
		/// </summary>
		public const int DIR_FileSize=28;   /* File size (4) */
		/* LFN entry */
		public const int LDIR_Ord=0;      /* LFN entry order and LLE flag (1) */
		public const int LDIR_Attr=11;      /* LFN attribute (1) */
		public const int LDIR_Type=12;      /* LFN type (1) */
		public const int LDIR_Chksum=13;    /* Checksum of the SFN entry (1) */
		public const int LDIR_FstClusLO=26;   /* Must be zero (0) (2) */


		public const string GARBAGE_STR="GARBAGE ?.??";
		public const char CSVSEPARATOR=',';
		public const int UNICODESEPARATOR=0x09;

		/* Command lexer */
		public const int NOF_BOARD_UPDATES=10;

		/// <summary>
		/// Hexadecimal digit codes that the display maps to letters or symbols. Numeric values 0 to
		/// 9 pass through unchanged, so these codes must stay above 9.
		/// </summary>
		public const int A_DIGIT=0xA;
		public const int BLANK_DIGIT=0xF;
		public const int E_DIGIT=0xE;
		public const int HYPHEN_DIGIT=0xB;


		/// <summary>
		/// Arrow bit patterns are complementary in the low nibble: 0xF3 and 0xFC share 0xF0 and
		/// differ in bits 0 to 3. Lane patterns use one bit per nibble.
		/// </summary>
		public const int HOME_ARROW_PATTERN= 0xF3;
		public const int GUEST_ARROW_PATTERN= 0xFC;
		public const int HOME_LANE_PATTERN= 0x10;
		public const int GUEST_LANE_PATTERN= 0x01;


		public const int BOARD_CMD_BUFSIZE=100;

		/* BOARD_CTRL commands for SCM2x */
		public const int CMD_DISPLAY_DATA=0;
		public const int CMD_CLEAR_DISPLAY=4;
		public const int CMD_NEW_TEXT=7;
		public const int CMD_ADD_TEXT=8;
		public const int CMD_DELETE_TEXT=9;
		public const int CMD_SHOW_TEXT=10;
		public const int CMD_NEW_SEQ=11;
		public const int CMD_ADD_SEQ=12;
		public const int CMD_SHOW_SEQ=13;
		public const int CMD_TEXT_SYNC=14;
		public const int CMD_SCROLL_SPEED=15;
		public const int CMD_DOWNLOAD_CHARACTERS=16;


		/// <summary>
		/// The top bit marks guest data. Addresses and values ORed with it must stay below 0x80.
		/// </summary>
		public const int GUEST_BIT=0X80;

		/* NBtestv5.txt adresser - ved at #define'e dem kommer de til at ligge under RAM so uninitialized */
		public const int BOARD_GAME_TIME_ADDR=12;	/* 4 digits (4b) */
		public const int BOARD_HOME_SCORE_ADDR =0;	/* 3 digits (4b) */
		public const int BOARD_PERIOD_ADDR =6;		/* 2 digits (4b) */
		public const int BOARD_TIMEOUT_TIME_ADDR =19;	/* 7 segment 2+2=OK*/
		public const int BOARD_MIDDLE_SECTION_ADDR =19;	/* (7s 16b) Uses dots for Top Bullet */
		/// <summary>
		/// The note about coding refers to CMD_Dot access: this address is used both for a digit
		/// and for a dot.
		/// </summary>
		public const int BOARD_HOME_TIMEOUTS_ADDR =0;	/* 1 digit + 1 dot (8b) Note coding match CMD_Dot access */
		public const int BOARD_SHOT_CLOCK_ADDR =8;	/* 2 dig game high, 16 dig  game low in  */
		public const int BOARD_PENALTY_FIRST_TIME_ADDR =17;	/* 4 digits (4b) */
		public const int BOARD_PREVIUS_SETS_SEP_ADDR =114;	/* dynamic dots (16b) Note coding match CMD_Dot access */
		public const int BOARD_HOME_2_2_5_PENALTY_ADDR =1;	/* 4*4 digits (16b)  fills two lines*/
		public const int BOARD_HOME_10_10_PENALTY_ADDR =4;	/* 4+4 digits (8b)   fills one line*/
		public const int BOARD_SHOT_STATISTIC_ADDR =4;/* (6b) 2 dig pr candle */
		public const int BOARD_HOME_PLAYER_FOULS_ADDR=64;	/* 8 digits (16b) - 32+28+18 digit+mask (first 46's taken by candles and 18 skipped) */
		public const int BOARD_HOME_PLAYER_NUMBER_ADDR =32;	/* 3 digits (12b) */
		public const int BOARD_HOME_PLAYER_SCORE_ADDR =80;	/* 16 digits (32b) */
		public const int BOARD_HOME_SHOT_STATISTICS_ADDR =4;	/* 8 digits (16b) */
		/// <summary>
		/// A single address drives either arrow. Which arrow lights depends on the module, 3 or 6,
		/// as the comment says.
		/// </summary>
		public const int BOARD_POSSESSION_ARROW_ADDR =137;	/* module 3 -> right arrow, module 6 -> left arrow */
		public const int BOARD_START_LINE_ADDR =136;	/* yellow line on top of Yards to go */
		public const int BOARD_YARDS_TO_GO_ADDR =134;	/* 4 digits (8x4b) */
		public const int BOARD_DOWN_ADDR =144; /* 2 dig colon (5x3b) - three line fill */
		public const int BOARD_LANE_ADDR=5;
		/* Game clock 4 digits (4b) */
		public const int BOARD_TEAM_FOULS = 0;/* 7 segment (7b) */
		/// <summary>
		/// Clearing the display resets all 32 relays. A relay number at 32 or above is out of
		/// range.
		/// </summary>
		public const int BOARD_MAX_RELAYS=32;/* Relay Reset used by CMD_CLEAR_DISPLAY */


		public const int NOF_TEXT_RETRY=1;

		public const int NAUBUS_TEXT=3;/* CMD_NEW_TEXT com*/

		/// <summary>
		/// -1 marks the end of a string.
		/// </summary>
		public const int EOS=(-1);




		public const long EA2478_LCD_FRAME_BUF=0xA0000000;

		/* Test Boards */
		public const int CMD_Write=0;
		/// <summary>
		/// Same values as ACK_REQ and MULTICAST above, for the test-board framing.
		/// </summary>
		public const int CMD_ACK_REQ=0x80;
		public const int CMD_MULTICAST=0x40;

		public const int DIGIT_INDEX=0;
		public const int DOT_INDEX=1;
		public const int RELAY_INDEX=2;


		/*
** Defines
*/
		public const int communicationMsgQueueLen=20;

		/// <summary>
		/// Packet size to request.
		/// </summary>
		public const int WantedPacketSize =80;

		/*
* BATTERY_RAM ADDRESS RANGE
*
*/
		public const  long BATTERY_RAM_START_ADDR=0xE0084000;
		public const  long BATTERY_RAM_END_ADDR=0xE00847FF;



		/* Layout constants */
		public const int LINE_OFFSET	= 40;
		public const int LINE_HEIGHT = 20;

		public const int STILL=0;
		public const int SCROLL_LEFT=1;
		public const int SCROLL_RIGHT=2;

		public const int SHOW_TEAM_NAME=0;
		public const int SHOW_PLAYER_SCORED=1;
		public const int SHOW_TEAM_LINEUP=2;
		public const int SHOW_SELF_TEST=3;
		public const int SHOW_ADVERTIZING=4;

		/* 7 segment board - Used for Serie7 countdown and advertising */
		public const int MAXPLAYERS=21;  /* 20 players + coach name at pos 0 */
		/// <summary>
		/// The trailing comment works the space out as 512 / (12*3), which is about 14. The value
		/// is 8 modules per team line.
		/// </summary>
		public const int NOF_TEXT_MODULES_PER_TEAM_LINE=8;  /* 12 LA: 512/(12*3) */
		public const int NOF_TEXT_MODULES_PER_PLAYER_LINE=4;
		/// <summary>
		/// The largest number of characters sent per transfer.
		/// </summary>
		public const int MAX_SEND_CHAR=44;   /* 13 LA */

		/*
** Defines
*/
		public const int timerMsgQueueLen=20;	/* 20 messages for Horn handling */

		/* Timer messages */
		public const int MAX_TIMER_MESSAGES=20;

		public const int RETRY_WAIT_MS=10;

		/* SCSI Peripheral Device Types */
		public const int SCSI_PDT_DA=0;
		public const int SCSI_PDT_CD=5;
		public const int SCSI_PDT_OM=7;
		public const int SCSI_PDT_SDA=14;	/* simple direct access */

		/*
*
* Connection to the driver
*
*/
		public const int MST_CLASS=0x08;
		public const int MST_SCLASS=0x06;
		/// <summary>
		/// Alternative subclass accepted alongside SCSI.
		/// </summary>
		public const int MST_ALTSCLASS=0x05;	/* Proprietary */
		public const int MST_PROTOCOL=0x50;

		public const int USB_RETRY_COUNT=3;


		/* USBCONF.H */
		public const int EP0=0;	/* default */
		public const int IN=1;
		public const int OUT=2;



		/* OHCI */
		public const long OHCI_BASE=0xFFE0C000;

		/* *******************************************
* DEFINITIONS FOR ENDPOINT DESCRIPTOR BITFIELDS
* *******************************************/
		public const int _bED_FA=0x007F;	/* 6 */
		public const int _bED_EN=0xF;  /* 4 */
		public const int _bED_D =0x3;  /* 2 */
		public const int _bED_S =0x1;	/* 1 */
		public const int _bED_K =0x1;	/* 1 */
		public const int _bED_F =0x1;	/* 1 */
		public const int _bED_MPS=0x7FF;  /* 11 */
		public const int _bED_H =0x1;	/* 1 */
		public const int _bED_C =0x1;			/* 1 */

		/// <summary>
		/// Each _sED shift pairs with the _bED mask of the same name. A field is read as (word
		/// &gt;&gt; shift) &amp; mask. For example, max packet size is (word &gt;&gt; 16) &amp;
		/// 0x7FF, which gives 0 to 2047.
		/// </summary>
		public const int _sED_FA=0;  /* 6 */
		public const int _sED_EN=7;  /* 4 */
		public const int _sED_D	=11;	/* 2 */
		public const int _sED_S	=13;	/* 1 */
		public const int _sED_K	=14;	/* 1 */
		public const int _sED_F	=15;	/* 1 */
		public const int _sED_MPS=16;	/* 11 */
		/// <summary>
		/// H and C use shifts 0 and 1 because they live in a different descriptor word from the
		/// fields above, so their shifts restart at zero.
		/// </summary>
		public const int _sED_H	= 0;	/* 1 */
		public const int _sED_C	= 1;	/* 1 */

		/* *******************************************
* DEFINITIONS FOR TRANSFER DESCRIPTOR BITFIELDS
* *******************************************/
		public const int _bTD_R =1;		/* 1 */
		public const int _bTD_DP=3;		/* 2 */
		public const int _bTD_DI=0x7;	/* 3 */
		public const int _bTD_T =3;		/* 2 */
		public const int _bTD_EC=3;		/* 2 */
		public const int _bTD_CC=0xF;	/* 4  */

		/// <summary>
		/// TD fields start at bit 18 and run up through CC at bits 28 to 31. A field's shift plus
		/// its width must not reach into the next field's shift. For example, DP starts at 19 and
		/// is 2 bits wide, ending just before DI at 21.
		/// </summary>
		public const int _sTD_R =18;	/* 1 */
		public const int _sTD_DP=19;	/* 2 */
		public const int _sTD_DI=21;	/* 3 */
		public const int _sTD_T	=24;	/* 2 */
		public const int _sTD_EC=26;	/* 2 */
		public const int _sTD_CC=28;	/* 4 */

		/* *******************************************
* DEFINITIONS FOR ISO TRANSFER DESCRIPTOR BITFIELDS
* *******************************************/
		public const int _bITD_SF=0xFFFF;	/*16 of that 1 (33)2 are free*/
		/// <summary>
		/// The ISO descriptor reuses the same DI, FC and CC widths as the general descriptor, but
		/// the FC field sits at bit 24, so a frame count field is 3 bits and holds 0 to 7.
		/// </summary>
		public const int _bITD_DI=0x7;		/* 3 */
		public const int _bITD_FC=0X7;		/* 3 */
		public const int _bITD_CC=0xF;		/* 4 */
		public const int _bITDp_CC=0xF;		/* 4 */

		/// <summary>
		/// The starting frame takes the low 16 bits, so bits 16 to 20 stay clear below DI at bit
		/// 21.
		/// </summary>
		public const int _sITD_SF=0;		/* 16 */
		public const int _sITD_DI=21;		/* 3 */
		public const int _sITD_FC=24;		/* 3 */
		public const int _sITD_CC=28;		/* 4 */
		/// <summary>
		/// The packet status word keeps its condition code at bit 12, not 28, because each packet
		/// status is a 16-bit half word, and 12 plus 4 bits fills that half word exactly.
		/// </summary>
		public const int _sITDp_CC=12;	/* 4 */

		/* *******************************************
* DEFINITIONS FOR HCCA BITFIELDS
* *******************************************/
		public const int _bHCCA_UNMASK=1;		/* 1 */

		public const int _sHCCA_UNMASK=0;		/* 1 */

		/*
** Defines
*/


		public const int MAX_BUF_SIZE=1024;
		public const int MAX_BUF_N=2;
		public const int HCCA_SIZE=256;

		/* ***************************
* Error Code (TD_EC)
* ***************************/
		public const int C_NoError                = 0x00;  /* No  */
		public const int C_CRC                    = 0x01;  /*Fatal */
		public const int C_BitStuffing            = 0x02;  /*Fatal */
		public const int C_DataToggleMismatch     = 0x03;  /*May be fatal */
		public const int C_Stall                  = 0x04;  /*Fatal */
		public const int C_DeviceNotResponding    = 0x05;  /*Fatal */
		public const int C_PIDCheckFailure        = 0x06;  /*Fatal */
		public const int C_UnexpectedPID          = 0x07;  /*Fatal */
		public const int C_DataOverrun            = 0x08;  /*Fatal */
		/// <summary>
		/// A data underrun is listed as no error, because a short packet can be a normal end of an
		/// IN transfer.
		/// </summary>
		public const int C_DataUnderrun           = 0x09;	 /* No  */
		/* 0x0A - Reserved */
		/* 0x0B - Reserved */
		public const int C_BufferOverrun          = 0x0C;  /* Fatal */
		public const int C_BufferUnderrun         = 0x0D;	 /* May be fatal */
		/* 0x0E - Not Accessed */
		/* 0x0F - Not Accessed */

		public const int _d_setup=0;
		public const int _d_out=1;
		public const int _d_in=2;
		public const int _d_from_td=3;

		/* trstate */
		public const int OHCI_TRST_STOPPED=0;
		public const int OHCI_TRST_RUNNING=1;
		public const int OHCI_TRST_SHORT_PACKET=2;
		public const int OHCI_TRST_CB=3;
		public const int OHCI_TRST_ERROR=4;
		public const int OHCI_TRST_SUCCESS=5;

		/*
** Defines
*/
		public const int USB_PORT=0;


		/*
** Defines
*/
		public const int PORT_DSC_MASK_SHIFT=6;
		public const int IFC_DSC_MASK_SHIFT=4;


		public const int PMGR_SUSPEND=0;
		public const int PMGR_RESUME=1;


		public const int _TINY_TABLE=0;
		public const int _TBLDEF=	1;

		public const int _READONLY=0;

		public const int _USE_IOCTL=	1;


		/* Status of Disk Functions */
		public const int STA_NOINIT=		0x01;	/*< Drive not initialized */
		public const int STA_NODISK=		0x02;	/*< No medium in the drive */
		public const int STA_PROTECT=		0x04;	/*< Write protected */

		/* Generic command (defined for FatFs) */
		public const int CTRL_SYNC=			0;	/* Flush disk cache (for write functions) */
		public const int GET_SECTOR_COUNT=	1;	/* Get media size (for only f_mkfs()) */
		public const int GET_SECTOR_SIZE=	2;	/* Get sector size (for multiple sector size (_MAX_SS >512) configuration) */
		public const int GET_BLOCK_SIZE=	3;	/* Get erase block size (for only f_mkfs()) */
		public const int CTRL_POWER=		4;	/* Get/Set power status */
		public const int CTRL_LOCK=			5;	/* Lock/Unlock media removal */
		public const int CTRL_EJECT=	6;			/* Eject media */

		/* Generic command */
		public const int MMC_GET_TYPE=		10;	/* Get card type */
		public const int MMC_GET_CSD=		11;	/* Get CSD */
		public const int MMC_GET_CID=		12;	/* Get CID */
		public const int MMC_GET_OCR=		13;	/* Get OCR */
		public const int MMC_GET_SDSTAT=	14;	/* Get SD status */
		public const int ATA_GET_REV=		20;	/* Get F/W revision */
		public const int ATA_GET_MODEL=		21;	/* Get model name */
		public const int ATA_GET_SN=		22;	/* Get serial number */

		/* MMC/SDC specific ioctl command */
		public const int CT_MMC=			1;
		public const int CT_SD1=			2;
		public const int CT_SD2=			4;
		public const int CT_BLOCK=			8;

		/* Definitions for put/get (_USE_METHOD == 1) */
		public const int WITH_USB_MS=		1;	/* Support MPUT/MUSBGET functions */



		/// <summary>
		/// OK and MATCH_FOUND are both 0. Errors are negative, so callers test for &lt; 0.
		/// </summary>
		public const int OK=0;
		public const int MATCH_FOUND=0;


		public const int ERR_TD_FAIL=-1;
		public const int ERR_MS_CMD_FAILED=-10;
		public const int ERR_BAD_CONFIGURATION=-11;
		public const int ERR_NO_MS_INTERFACE=-12;


		public const int MATCH_NOT_FOUND=-20;
		public const int ERR_FAT_NOT_SUPPORTED=-21;
		public const int ERR_OPEN_LIMIT_REACHED=-22;
		public const int ERR_INVALID_BOOT_SIG=-23;
		public const int ERR_INVALID_BOOT_SEC=-24;
		public const int ERR_ROOT_DIR_FULL=-25;


		public const int PRINT_ENABLE=0;


		public const int OR_CONTROL_CLE=0x10;
		public const int OR_CONTROL_BLE=0x20;
		/// <summary>
		/// The HCFS field is two bits, 6 and 7. The operational state is 0x80 within that mask, so
		/// write the state by clearing HCFS first and then ORing in HC_OPER.
		/// </summary>
		public const int OR_CONTROL_HCFS=0xC0;
		public const int OR_CONTROL_HC_OPER=0x80;

		public const int OR_CMD_STATUS_HCR=0x1;
		public const int OR_CMD_STATUS_CLF=0x2;
		public const int OR_CMD_STATUS_BLF=0x4;

		public const int OR_INTR_STATUS_WDH=0x2;
		public const int OR_INTR_STATUS_RHSC=0x40;

		public const int OR_INTR_ENABLE_WDH=0x2;
		public const int OR_INTR_ENABLE_RHSC=0x40;
		/// <summary>
		/// The high bit is set, so this does not fit in int and is long. Cast to uint before
		/// writing it to a 32-bit register.
		/// </summary>
		public const long	OR_INTR_ENABLE_MIE=0x80000000;

		public const int OR_RH_STATUS_LPSC=0x00010000;

		public const int OR_RH_PORT_CCS=0x1;
		public const int OR_RH_PORT_PRS=0x10;
		/// <summary>
		/// Change bits sit in the upper half of the port status word. Writing 1 to them clears
		/// them, so writing back the value just read clears any pending change.
		/// </summary>
		public const int OR_RH_PORT_CSC=0x00010000;
		public const int OR_RH_PORT_PRSC=0x00100000;

		/// <summary>
		/// The frame interval is 11999, which gives 12000 bit times per frame: a 1 ms frame at 12
		/// Mbit/s full speed.
		/// </summary>
		public const int FI=11999;


		/* USB descriptor library */
		public const int USB_DESCRIPTOR_TYPE_DEVICE=			0x01;
		public const int USB_DESCRIPTOR_TYPE_CONFIGURATION=		0x02;
		public const int USB_DESCRIPTOR_TYPE_INTERFACE=			0x04;
		public const int USB_DESCRIPTOR_TYPE_ENDPOINT=			0x05;


		/// <summary>
		/// Bit 7 of bmRequestType gives the direction. It is ORed with the type (CLASS = 0x20) and
		/// the recipient. For example, GET MAX LUN is 0x80 | 0x20 | 0x01 = 0xA1.
		/// </summary>
		public const int USB_DEVICE_TO_HOST=	0x80;
		public const int USB_HOST_TO_DEVICE=	0x00;

		public const int USB_REQUEST_TYPE_CLASS=		0x20;

		public const int USB_RECIPIENT_DEVICE=			0x00;
		public const int USB_RECIPIENT_INTERFACE=		0x01;


		public const int SET_ADDRESS=	5;
		public const int GET_DESCRIPTOR=6;
		public const int SET_CONFIGURATION=	9;
		public const int SET_INTERFACE=	11;
		/// <summary>
		/// This is the class-specific Get Max LUN request number used with the request type above.
		/// It is not a standard request, so it must not be listed with STDRQ.
		/// </summary>
		public const int MS_GET_MAX_LUN_REQ=0xfe;


		public const int MASS_STORAGE_CLASS=0x08;
		public const int MASS_STORAGE_SUBCLASS_SCSI=0x06;
		public const int MASS_STORAGE_PROTOCOL_BO=0x50;



		public const int INQUIRY_LENGTH=36;
		/// <summary>
		/// In little-endian byte order this is "USBC". A CBW whose first 4 bytes do not match is
		/// rejected by the mass-storage device.
		/// </summary>
		public const int CBW_SIGNATURE = 0x43425355;
		/// <summary>
		/// In little-endian byte order this is "USBS". A CSW is accepted only when its signature
		/// matches and it is exactly CSW_SIZE bytes long.
		/// </summary>
		public const int CSW_SIGNATURE = 0x53425355;
		/// <summary>
		/// A CBW is always 31 bytes and a CSW always 13, per the USB mass-storage bulk-only
		/// protocol. Shorter or longer transfers break the protocol.
		/// </summary>
		public const int CBW_SIZE=31;
		public const int CSW_SIZE=13;


		public const int	CSW_CMD_PASSED=	0;

		public const int MMC=1;
		public const int USB=0;
		public const int ATA=2;

		/* Check for RTC calibration value every 8th day */
		public const int RTC_CAL_AVAILABLE=1;

		/// <summary>
		/// The type is decided from the count of data clusters. Fewer than 4086 means FAT12, fewer
		/// than 65526 means FAT16, and otherwise FAT32. Moving either limit changes how existing
		/// media are read.
		/// </summary>
		public const int MIN_FAT16=		(4086);
		/// <summary>
		/// This threshold sits a few clusters above F_FAT16_MAX_CLUSTER. The two sets of limits
		/// come from separate file-system layers and are not interchangeable.
		/// </summary>
		public const int MIN_FAT32=		65526;

		/* FatFs refers the members in the FAT structures with byte offset instead
/ of structure member because there are incompatibility of the packing option
/ between various compilers. */
		public const int NS=11;	/* Offset of short name */




		public const int NS_LOSS	=	0x01;	/* Out of 8.3 format */
		public const int NS_LFN		=	0x02;	/* Force to create LFN entry */
		public const int NS_LAST	=	0x04;	/* Last segment */
		public const int NS_BODY	=	0x08;	/* Lower case flag (body) */
		public const int NS_EXT		=	0x10;	/* Lower case flag (ext) */
		/// <summary>
		/// These NS flags are single bits and are combined with OR. NS_BODY and NS_EXT hold the
		/// same values as NTRES_SL_NAME and NTRES_SL_EXT, which match the lower-case flags stored
		/// at DIR_NTres.
		/// </summary>
		public const int NS_DOT		=	0x20;	/* Dot entry */


		public const int N_ROOTDIR=512;
		public const int N_FATS=1;

		public const string FILENAME_R="MSREAD.TXT";
		public const string FILENAME_W="MSWRITE.TXT";

		public const int MAX_BUFFER_SIZE=4000;

		public const int RDONLY=1;
		public const int RDWR=2;


		public const int UsbMsgQueueLen=10;
		public const int USBSTACKSIZE=2000;



		/* Definitions for the Watchdog Mode register */
		public const int WDEN		=	1;
		public const int WDRESET	=	2;
		public const int WDTOF		=	4;
		public const int WDINT		=	8;
		/// <summary>
		/// Watchdog reload value. Mode bits WDEN and WDRESET are combined with OR, which gives 3 to
		/// enable reset on timeout.
		/// </summary>
		public const int WDT_FEED_VALUE=	0x003FFFFF;

	}
}
