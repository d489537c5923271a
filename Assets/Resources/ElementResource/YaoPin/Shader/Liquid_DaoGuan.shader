Shader "YaoPin/LiquidDaoGuan"
