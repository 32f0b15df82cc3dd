/*
 * Represents a 3D view placed on a page; ViewTemplate.createViewDefinition creates it and
 * registers it with its U3D context. Its preferred size is the template's width and height, read
 * as millimetres and converted to points. When scale is 0 (auto), assigning a location fits the
 * model to that area and rounds the fit to a 1-2-5 step.
 */
using System;
using System.Drawing;
using pdftron.PDF;

namespace com.GalbeRel.u3d.pdf
{
    public class ViewDefinition : U3DPageElement
    {
        public int index;
        public ViewTemplate viewTemplate;

        public string name;
        public string renderMode;
        public double scale;

        /// <summary>
        /// Only the setter is overridden, so reads of location use the inherited getter, which
        /// returns the value just stored through base.location.
        /// </summary>
        public override Rect location
        {
            set        	
			{
				base.location = value;
				// Runs only while scale is 0; the computed result is nonzero, so later assignments
				// keep the first one.
				if (scale == 0)
				{
					// Ratio of model size to area size on each axis, and the larger one decides
					// the fit. E.g. a 200 x 100 mm template in a 283.5 x 283.5 area gives 2 and 1,
					// so 2, which is inverted to 0.5.
					double scale1 = (viewTemplate.width*PDFGen.mmTo72thOfInch) / location.Width();
					double scale2 = (viewTemplate.height*PDFGen.mmTo72thOfInch) / location.Height();
                    scale = Math.Max(scale1, scale2);

                    // in this case normalizedScale is equal or larger than the original scale. We need to reduce the scale
                    // in order to get the normalizedScale small enough not to clip the model.
                    scale = 1 / scale;
                    if (scale > 1) {
                        double newScale = scale;
                        // Truncating log10 toward zero gives the power of ten at or below values
                        // of 1 and above. E.g. 37 gives a base of 10 and a leading part of 3.7,
                        // which picks 20, so the final scale is 0.05.
                        double baseValue = Math.Pow(10, (int) Math.Log10(newScale));
                        newScale = newScale / baseValue;
                        if (newScale >= 5) {
                            baseValue = baseValue * 5;
                        } else if (newScale >= 2) {
                            baseValue = baseValue * 2;
                        }

                        if (baseValue > scale) {
                            Console.Error.WriteLine("During an upscale normalizedScale is larger than the original scale this would have caused clipping. Reverted to best fit scale");
                        } else {
                            scale = baseValue;
                        }
                    }
                    // in this case normalizedScale is smaller than the original scale. We need to increase the scale
                    // in order to get the normalizedScale large enough not to clip the model.
                    else {
                        double newScale = scale;
                        // Between 0.1 and 1 the truncated log is 0, so the value rounds down to
                        // 0.5, 0.2 or 0.1. E.g. 0.5 stays 0.5, giving 2; 0.03 has base 0.1 and
                        // leading part 0.3, giving 0.02 and then 50.
                        double baseValue = Math.Pow(10, (int) Math.Log10(newScale));
                        newScale = newScale / baseValue;

                        if (newScale != 1) {
                            if (newScale >= 0.5) {
                                baseValue = baseValue * 0.5;
                            } else if (newScale >= 0.2) {
                                baseValue = baseValue * 0.2;
                            } else {
                                baseValue = baseValue * 0.1;
                            }
                        }

                        scale = baseValue;
                    
                        if (baseValue > scale) {
                            Console.Error.WriteLine("During a downscale normalizedScale is larger than the original scale this would have caused clipping. Reverted to best fit scale");
                        } else {
                            scale = baseValue;
                        }
                    }

                    // Inverts the rounded fit factor back to the ratio form computed above.
                    scale = 1 / scale;
                }

            }
        }

        /// <summary>
        /// Does not depend on availableSpace; e.g. a 200 x 100 mm template gives 566 x 283 once
        /// truncated to int.
        /// </summary>
        public override Size getPreferredSize(Rect availableSpace)
        {
            return new Size((int)(viewTemplate.width * PDFGen.mmTo72thOfInch), (int)(viewTemplate.height * PDFGen.mmTo72thOfInch));
        }
    }
}
