/*
 * Describes one on-screen display item and draws it into a character grid. Its position and
 * display flags are packed into two bytes. x_coord holds the column in its low 5 bits, with 0x20
 * for icon, 0x40 for units and 0x80 for small font. y_coord holds the row in its low 5 bits, with
 * 0x20 for visible. The width and height properties come from the item type and these flags.
 * display uses them to clear the item's area, then writes the characters for its type.
 * SetParameter fills everything in one call, and the order of its assignments matters where one
 * setter reads another field.
 */
using System;


namespace autopilot_control_panel
{
    public class telemetry_fullparameter_class
    {
        //https://code.google.com/p/megapirateng/wiki/MinimOSDDataFormat//OsdMessage
        public byte x_coord;
        /// <summary>
        /// Packed byte: row in bits 0..4, visible flag in bit 5; read and write it through y and
        /// visible.
        /// </summary>
        public byte y_coord;
        public string name_string;
        public string value_string;
        public string units_string;
        /// <summary>
        /// Chooses how width and height are derived and which branch of display draws the item.
        /// </summary>
        private parameter_type_enum parameter_type;
        /// <summary>
        /// Used only for non-standard types, and set only by SetParameter for those types;
        /// otherwise it stays 0.
        /// </summary>
        int parameter_width;
        int parameter_height;
        /// <summary>
        /// Low byte is the icon character; a value above 256 also puts its high byte one row below.
        /// </summary>
        int icon_bytes;

        /// <summary>
        /// Gates the smallfont setter: while false, asking for small font clears bit 0x80 instead.
        /// </summary>
        public bool smallfont_doable = true;
        public bool icon_doable = true;
        public bool units_doable = true;

        /// <summary>
        /// The defaults give column 0, row 0 and only bit 0x20 set in y_coord, so a new item is
        /// visible. With 45 as its default code, the icon is a single character.
        /// </summary>
        public telemetry_fullparameter_class()
        {
            this.x_coord = 0;
            this.y_coord = 32;
            // Small font starts disallowed, so smallfont cannot be switched on until SetParameter
            // allows it.
            this.smallfont_doable = false;
            this.name_string = "*";
            this.value_string = "*";
            this.units_string = "*";
            this.parameter_type = parameter_type_enum.standard;
            this.icon_bytes = 45; 
        }
        public void SetParameterName(string pname)
        {
            this.name_string = pname;
        }
        public void SetParameter(byte XCoord, byte YCoord, parameter_type_enum Type, int width, int height
            ,string ParameterName, int IconBytes, string ValueString, string UnitsString
            , bool IconVisible, bool UnitsVisible, bool UseSmallFont, bool Visible
            , bool IconAllowed, bool UnitsAllowed, bool SmallFontAllowed
            )
        {
            //предустановки
            this.parameter_type = Type;
            this.name_string = ParameterName;
            this.value_string = ValueString;
            this.units = UnitsVisible;
            this.units_string = UnitsString;
            this.icon_bytes = IconBytes;
            // The x and y setters keep the flag bits and mask the value to 0..31, so 33 becomes 1.
            this.x=XCoord;
            this.y = YCoord;
            this.icon = IconVisible;
            this.units = UnitsVisible;
            // Must come before the smallfont assignment, because that setter reads
            // smallfont_doable.
            this.smallfont_doable = SmallFontAllowed;
            this.smallfont = UseSmallFont;
            this.icon_doable = IconAllowed;
            this.icon = IconVisible;
            this.units_doable = UnitsAllowed;
            this.units = UnitsVisible;
            this.visible = Visible;
            // Standard items get their size from their text, so width and height are kept only for
            // other types.
            if (this.parameter_type != parameter_type_enum.standard)
            {
                this.parameter_width = width;
                this.parameter_height = height;
            }
        }
        public byte x
        {
            set
            {
                // Clears the old column but keeps the three flag bits: 0xA0 set to 5 gives 0xA5.
                this.x_coord &= 0xe0;
                this.x_coord |= (byte)(value & 0x1f);
            }
            get
            {
                return (byte)(this.x_coord & 0x1f);
            }
        }
        public byte y
        {
            set
            {
                // Same masking for the row, keeping the visible bit and the two bits above it.
                this.y_coord &= 0xe0;
                this.y_coord |= (byte)(value & 0x1f);
            }
            get
            {
                return (byte)(this.y_coord & 0x1f);
            }
        }
        public bool icon
        {
            set
            {
                // Bit 0x20 of x_coord; 0xDF clears only that bit.
                if (value == true)
                {
                    this.x_coord |= 0x20;
                }
                else
                {
                    this.x_coord &= 0xDF;
                }
            }
            get
            {
                return ((this.x_coord & 0x20) > 0);
            }
        }
        public bool units
        {
            set
            {
                // Bit 0x40 of x_coord; 0xBF clears only that bit.
                if (value == true)
                {
                    this.x_coord |= 0x40;
                }
                else
                {
                    this.x_coord &= 0xBF;
                }
            }
            get
            {
                return ((this.x_coord & 0x40) > 0);
            }
        }
        public bool smallfont
        {
            set
            {
                // Sets bit 0x80 only when small font is allowed; any other case clears it.
                if ((value == true) && (this.smallfont_doable == true))
                {
                    this.x_coord |= 0x80;
                }
                else
                {
                    this.x_coord &= 0x7F;
                }
            }
            get
            {
                return ((this.x_coord & 0x80) > 0);
            }
        }
        public bool visible
        {
            set
            {
                // Bit 0x20 of y_coord; display draws nothing while it is clear.
                if (value == true)
                {
                    this.y_coord |= 0x20;
                }
                else
                {
                    this.y_coord &= 0xDF;
                }
            }
            get
            {
                return ((this.y_coord & 0x20) > 0);
            }
        }
        public int width
        {
            get
            {
                int pwidth = 0;
                // Standard width is 1 for an icon, plus the value length, plus the units length
                // when shown. An icon, "12.5" and "V" give 1 + 4 + 1 = 6.
                if (this.parameter_type == parameter_type_enum.standard)
                {
                    if (this.icon == true)
                    {
                        //stopwatch, время то есть.
                        pwidth++;
                    }
                    pwidth += this.value_string.Length;
                    if (this.units == true)
                    {
                        pwidth += this.units_string.Length;
                    }
                    return pwidth;
                }
                else
                {
                    if (this.icon == true)
                    {
                        // Other types add one column for the icon to their fixed width.
                        return this.parameter_width+1;
                    }
                    else
                    {
                        return this.parameter_width;
                    }
                }
            }
        }
        public int height
        {
            get
            {
                // Standard items take one row; other types use the height given to SetParameter.
                if (this.parameter_type == parameter_type_enum.standard)
                {
                    return 1;
                }
                else
                {
                    return this.parameter_height;
                }
            }
        }
        public void display(ref char[,] screenbuf)
        {
            int vcc=this.x;  //variable_current_coordinate
            // A hidden item leaves the buffer untouched, since other items share it.
            if (this.visible == false)
            {
                //если не показывать в реалтайме - то и содержимое экранного буфера не обновлять т.к. мы лишь одни из многих в этом экранном буфере,
                //сам буфер обновляется вызывающим фром клиентом
                return;
            }
            //сначала - в любом случае - и очистка тоже!
            for (int i = 0; i < this.width; i++)
            {
                for (int j = 0; j < this.height; j++)
                {
                    // Clears the whole width by height block first. The buffer is indexed without
                    // bounds checks, so an item reaching past its edge throws
                    // IndexOutOfRangeException.
                    screenbuf[this.x + i, this.y + j] = (char)' ';
                }
            }
            switch (this.parameter_type)
            {
                // A type without a case below keeps only the cleared block.
                default:{
                    break;
                }
                case parameter_type_enum.standard:{
                    if (this.icon == true)
                    {
                        // The icon takes the first column. With icon_bytes 418 (0x1A2), 0xA2 goes
                        // to (x, y) and 0x01 to (x, y + 1).
                        screenbuf[this.x, this.y] = (char)(this.icon_bytes % 256);
                        if (this.icon_bytes > 256)
                        {
                            //по идее - > 511, другое - нереально
                            screenbuf[this.x, this.y + 1] = (char)(byte)(this.icon_bytes / 256);
                        }
                        // vcc tracks the next free column; the value text starts after the icon.
                        vcc++;
                    }
                   
                    for (int i = 0; i < this.value_string.Length; i++)
                    {
                        screenbuf[vcc, this.y] = this.value_string[i];
                        // Small-font digits are shifted by 0x80 - 0x32 = 0x4E, so '0' (0x30)
                        // becomes 0x7E and '1', '2', '3' become 0x7F, 0x80, 0x81.
                        if ((this.smallfont == true) && (((this.value_string[i] >= '0') && (this.value_string[i] <= '9'))))
                        {
                            screenbuf[vcc, this.y] += (char)(0x80 - 0x32);
                        }
                        // In small font, ':' and '.' are replaced by fixed codes instead of being
                        // shifted.
                        if ((this.smallfont == true) && (this.value_string[i] == ':'))
                        {
                            screenbuf[vcc, this.y] = (char)0x10;
                        }
                        if ((this.smallfont == true) && (this.value_string[i] == '.'))
                        {
                            screenbuf[vcc, this.y] = (char)0x27;
                        }

                        vcc++;
                    }
                    // Units follow the value directly, with no space between them.
                    if (this.units == true)
                    {
                        for (int i = 0; i < this.units_string.Length; i++)
                        {
                            screenbuf[vcc, this.y] = this.units_string[i];
                            vcc++;
                        }
                    }
                    break;
                }
                // Draws a fixed two-row column at (x, y), whatever the flags.
                case parameter_type_enum.variometer:{
                    //стрелочка вверх и вниз   //3FC-3NE! //3FB-3NF
                    screenbuf[this.x, this.y] = (char)0x9a;
                    screenbuf[this.x, this.y + 1] = (char)0xA9;
                    break;
                }
                case parameter_type_enum.angle_to_base:{
                    //картинка самолетика + номер проводка
                    if (this.icon == true)
                    {
                        screenbuf[this.x, this.y] = (char)(this.icon_bytes % 256);
                        if (this.icon_bytes > 256)
                        {
                            //по идее - > 511, другое - нереально
                            screenbuf[this.x, this.y + 1] = (char)(byte)(this.icon_bytes / 256);
                        }
                        vcc++;
                    }
                    // Row y + 1 gets the eight codes 0xE0..0xE7, starting after the icon column if
                    // there is one.
                    for (int i = 0; i < 8; i++)
                    {
                        screenbuf[vcc+i, this.y+1] = (char)(0xe0 + i);
                    }
                    // Digits "123" at columns 4..6 of row y, in small-font codes (matching the
                    // shift above) or as plain characters.
                    if (this.smallfont == true)
                    {
                        screenbuf[vcc + 4, this.y] = (char)(0x7F);
                        screenbuf[vcc + 5, this.y] = (char)(0x80);
                        screenbuf[vcc + 6, this.y] = (char)(0x81);
                    }
                    else
                    {
                        screenbuf[vcc + 4, this.y] = '1';
                        screenbuf[vcc + 5, this.y] = '2';
                        screenbuf[vcc + 6, this.y] = '3';
                    }
                    screenbuf[vcc + 7, this.y] = (char)(0x89);
                    break;
                }
                case parameter_type_enum.heading:{
                    // Same icon handling as the standard case, with vcc moved past it.
                    if (this.icon == true)
                    {
                        screenbuf[this.x, this.y] = (char)(this.icon_bytes % 256);
                        if (this.icon_bytes > 256)
                        {
                            //по идее - > 511, другое - нереально
                            screenbuf[this.x, this.y + 1] = (char)(byte)(this.icon_bytes / 256);
                        }
                        vcc++;
                    }
                    // Eight fixed codes fill row y from vcc, and two more go under columns 3 and 4
                    // in row y + 1.
                    screenbuf[vcc, this.y] = (char)(0xd7);//   ×Ø===ÐÙÚ===ÐÛÜ
                    screenbuf[vcc + 1, this.y] = (char)(0xd8);
                    screenbuf[vcc + 2, this.y] = (char)(0xd0);
                    screenbuf[vcc + 3, this.y] = (char)(0xd9);
                    screenbuf[vcc + 4, this.y] = (char)(0xda);
                    screenbuf[vcc + 5, this.y] = (char)(0xd0);
                    screenbuf[vcc + 6, this.y] = (char)(0xdb);
                    screenbuf[vcc + 7, this.y] = (char)(0xdc);
                    screenbuf[vcc + 3, this.y + 1] = (char)(0x8a);
                    screenbuf[vcc + 4, this.y + 1] = (char)(0x8b);
                    // Digits "123" at columns 5..7 of row y + 1 only when units are on, in
                    // small-font or plain form.
                    if (this.units == true)
                    {
                        if (this.smallfont == false)
                        {
                            screenbuf[vcc + 5, this.y + 1] = '1';
                            screenbuf[vcc + 6, this.y + 1] = '2';
                            screenbuf[vcc + 7, this.y + 1] = '3';
                        }
                        else
                        {
                            screenbuf[vcc + 5, this.y + 1] = (char)(0x7F);
                            screenbuf[vcc + 6, this.y + 1] = (char)(0x80);
                            screenbuf[vcc + 7, this.y + 1] = (char)(0x81);
                        }
                    }
                    break;
                }
                case parameter_type_enum.scale_left: {
                    // Fills 13 rows of column x + 1, sets markers at rows 0, 3 and 6, and puts one
                    // character at column x, row 6. The row count is fixed and does not depend on
                    // height.
                    for (int i = 0; i < 13; i++)
                    {
                        screenbuf[this.x+1, this.y+i] = (char)(0x98);
                    }
                    screenbuf[this.x+1, this.y] = (char)(0x93);
                    screenbuf[this.x+1, this.y + 3] = (char)(0xA3);
                    screenbuf[this.x+1, this.y + 6] = (char)(0x93);
                    screenbuf[this.x, this.y + 6] = (char)(0x89);
                    break;
                }
                case parameter_type_enum.scale_right:{
                    // Mirror of scale_left: 13 rows in column x, markers at rows 0, 3 and 6, and
                    // an extra character at column x + 1, row 6.
                    for (int i = 0; i < 13; i++)
                    {
                        screenbuf[this.x, this.y + i] = (char)(0xA8);
                    }
                    screenbuf[this.x, this.y] = (char)(0xB3);
                    screenbuf[this.x, this.y + 3] = (char)(0xC3);
                    screenbuf[this.x, this.y + 6] = (char)(0xB3);
                    screenbuf[this.x+1, this.y + 6] = (char)(0x88);
                    break;
                }
                case parameter_type_enum.battery_gauge:{
                    // Four fixed codes in one row from (x, y).
                    screenbuf[this.x, this.y] = (char)0x0c;
                    screenbuf[this.x + 1, this.y] = (char)0x15;
                    screenbuf[this.x + 2, this.y] = (char)0x22;
                    screenbuf[this.x + 3, this.y] = (char)0x3c;
                    break;
                }
                case parameter_type_enum.horizon:{
                    //		(this.x, this.y)						  (this.x+19, this.y)							  
                    //	1	#F9-#df---------------------------------#F9-#DF  //Атрибут инверсии - только если показан угол крена выше 60 градусов.
                    //	2	#dc-#dd---------------------------------#DC-#DD
                    //	3	#E7-#3f---------------------------------#E7-#3f
                    //	4	#E7-#3f---------------------------------#E7-#3f
                    //	5	#e6-#2e------------------???????--------#E6-#2E
                    //	6	#e6-#2e------------------(#ec/#f4)-------#E6-#2E   //ec-левый, f4-правый
                    //	7	#1b------------------(#ec/#ed)-(#f4/#f5)-#1b       //f4-левый, f5-правый,
                    //	8	#e6-#2e------------------(#ee/#ef)-------#E6-#2E	//ef-левый, ee-правый
                    //	9	#E7-#3f---------------------------------#E7-#3f
                    //	10	#E7-#3f---------------------------------#E7-#3f
                    //	11	#dc-#dd---------------------------------#DC-#DD
                    //	12	#F9-#DF---------------------------------#F9-#DF
                    //	13										      #CC 	ТОЛЬКО В СЛУЧАЕ <=60 градусов
                    //(#ec/#f4)=#ec|(#ef<<8)
                    //(#f4/#f5)=#f4|(#f5<<8)
                    //(#ee/#ef)=#ee|(#ef<<8)
                    //(#dc/#dd)=#dc|(#dd<<8)
                    for (int i = 0; i < 20; i++)
                    {
                        // Fills all 20 columns of row y + 6 before single cells in that row are
                        // overwritten.
                        screenbuf[this.x + i, this.y + 6] = (char)(0x1b);
                    }
                    // Rows y + 1 and y + 12 get one code at columns 8 and 11.
                    screenbuf[this.x + 8, this.y + 1] = (char)(0xF9);
                    screenbuf[this.x + 11, this.y + 1] = (char)(0xF9);
                    screenbuf[this.x + 8, this.y + 12] = (char)(0xF9);
                    screenbuf[this.x + 11, this.y + 12] = (char)(0xF9);
                    screenbuf[this.x + 8, this.y + 6] = (char)(0xF4);
                    screenbuf[this.x + 11, this.y + 6] = (char)(0xF4);
                    screenbuf[this.x + 9, this.y + 6] = (char)(0xec);
                    screenbuf[this.x + 10, this.y + 6] = (char)(0xf4);
                    // One code at column 9 of row y + 5, directly above the row y + 6 line.
                    screenbuf[this.x + 9, this.y + 5] = (char)(0xCC);
                    break;
                }
            }
        }
    }
}
